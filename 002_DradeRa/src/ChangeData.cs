/// <summary>
/// A value struct with two flags and a top localization key, which default to false, false and
/// null.
/// </summary>
public struct ChangeData
{
    public bool changeSprite;
    public bool startCounter;
    public string topLocalizationKey;
}
