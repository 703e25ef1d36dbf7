/*
 * Shows this object when the main body opens and hides it when the main body closes.
 */
using UnityEngine;

public class AlertIconDynamic : MonoBehaviour
{
    /// <summary>
    /// The handlers are added in Awake and removed in OnDestroy, not in OnEnable/OnDisable, because
    /// this object deactivates itself and must keep listening while inactive.
    /// </summary>
    void Awake()
    {
        MainBodyManager.OnMainBodyOpened += Activate;
        MainBodyManager.OnMainBodyClosed += Deactivate;
    }

    void OnDestroy()
    {
        MainBodyManager.OnMainBodyOpened -= Activate;
        MainBodyManager.OnMainBodyClosed -= Deactivate;
    }

    void Activate()
    {
        gameObject.SetActive(true);
    }
    
    void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
