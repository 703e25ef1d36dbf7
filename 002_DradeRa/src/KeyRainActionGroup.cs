/// <summary>
/// Groups key actions into categories; None is the default value, 0.
/// </summary>
public enum KeyRainActionGroup
{
    None,
    MainAbilitiesAndClick,
    UltimateAbilitiesAndSpells,
    CameraControl,
    Items,
    Others
}
