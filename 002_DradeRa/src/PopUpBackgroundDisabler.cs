/*
 * While this component is enabled, clicking the popup background does not close the popup;
 * disabling it turns that behaviour back on.
 */
using UnityEngine;

public class PopUpBackgroundDisabler : MonoBehaviour
{
    protected virtual void OnEnable()
    {
        PopupsManager.instance.SetClickingBackgroundClosesPopUp(false);
    }

    protected virtual void OnDisable()
    {
        PopupsManager.instance.SetClickingBackgroundClosesPopUp(true);
    }
}
