/// <summary>
/// Pop-up that shows the shared pop-up background whenever it is enabled, so it is shown with its
/// background even when the pop-up before it had hidden it.
/// </summary>
public class FrogPopUp : PopupParent
{
    protected virtual void OnEnable()
    {
        PopupsManager.instance.background.enabled = true;
    }
}
