/// <summary>
/// Two tip kinds; VIDEOGUIDE is 0, the unset default.
/// </summary>
public enum TipType
{
    VIDEOGUIDE,
    HEALTH
}
