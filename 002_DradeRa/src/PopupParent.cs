/*
 * Base behaviour for popups: carries the popup's priority, wires listeners onto its default
 * buttons, and raises OnClosedPopUpEvent when its object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupParent : MonoBehaviour
{
    [SerializeField] private PopUpPriority _popUpPriority = new PopUpPriority();
    [SerializeField] protected Button[] _buttons;

    public event Delegates.VoidVoidDelegate OnClosedPopUpEvent;

    public PopUpPriority PopUpPriority
    {
        get { return _popUpPriority; }
        set { _popUpPriority = value; }
    }

    private void OnDestroy()
    {
        OnClosedPopUpEvent?.Invoke();
    }

    public void SetOnClickDefaultButtons(params UnityEngine.Events.UnityAction[] unityActions)
    {
        try
        {
            // Buttons and actions are paired by index up to the shorter of the two arrays. A null
            // action leaves its button untouched, so a caller can skip a button by passing null in
            // that slot.
            for (int i = 0; i < _buttons.Length && i < unityActions.Length; i++)
            {
                if (unityActions[i] != null)
                {
                    _buttons[i].onClick.AddListener(unityActions[i]);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("PopupParent.SetOnClickButtons " + e.Message);
        }
    }

    public void OnClosePopUp()
    {
        PopupsManager.instance.Close();
    }

    public void OnOpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
