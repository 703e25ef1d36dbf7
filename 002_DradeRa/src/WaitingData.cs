/// <summary>
/// Four bool flags plus a localization key string; false and null by default.
/// </summary>
public struct WaitingData
{
    public bool roundHasEnded;
    public bool isSuccessful;
    public bool changeSprite;
    public bool startCounter;
    public string topLocalizationKey;
}
