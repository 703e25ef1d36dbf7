/// <summary>
/// Opens like a FrogPopUp, then turns off the shared popup background.
/// </summary>
public class FrogCutOutPopUp : FrogPopUp
{
    protected override void OnEnable()
    {
        base.OnEnable();
        PopupsManager.instance.background.enabled = false;
    }
}
