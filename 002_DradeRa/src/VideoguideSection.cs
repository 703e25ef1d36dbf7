/// <summary>
/// Eleven videoguide sections numbered 0 to 10 in declaration order.
/// </summary>
public enum VideoguideSection
{
    BASIC,
    ITEMIZATION,
    ROLES,
    ADVANCED,
    DICTIONARY,
    STATISTICS,
    CONTROL_CC,
    CURIOSITIES,
    UPDATES,
    GENERAL_TRICKS,
    CHAMPIONS_TRICKS
}
