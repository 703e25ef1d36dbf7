using UnityEngine;

/// <summary>
/// Data for a tracked notification: what it is, where it fires, and how many trainings the user must
/// finish before it fires.
/// </summary>
[System.Serializable]
public class NotificationData
{
    public string notificationID = "";
    /// <summary>
    /// Path compared by exact string equality against scene names or "Lobby/..." routes.
    /// </summary>
    public string notificationPath = "MainScene";
    public int priority = PopUpPriority.DEFAULT_POPUP_PRIORITY;
    public int numberOfTrainingsToTrigger;

    /// <summary>
    /// Instantiable popup object, such as a subscription popup.
    /// </summary>
    public GameObject prefab;

    /// <summary>
    /// A prefab carrying PaywallPopup is routed through the premium popup generator instead of
    /// being instantiated directly.
    /// </summary>
    public bool OpensPaywall => prefab != null && prefab.GetComponent<PaywallPopup>() != null;
}
