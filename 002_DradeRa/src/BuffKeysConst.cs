/// <summary>
/// Keys to identify the different buff types used in SpellsConst
/// </summary>
public static class BuffKeysConst
{
    /// <summary>
    /// Keys are exact strings, so spelling and case must match wherever they are looked up.
    /// </summary>
    public const string SPELLSHIELD = "SpellShield";
    public const string GHOST = "Ghost";
}
