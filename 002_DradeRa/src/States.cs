/// <summary>
/// Names of the simple AI states. Each constant equals its own name, and states are found by this
/// name, so a state built with one of these constants is reached through the same constant.
/// </summary>
public static class States
{
    public const string Roaming = "Roaming";
    public const string Cast = "Cast";
    public const string Retreating = "Retreating";
    public const string ShortChasing = "ShortChasing";
    public const string LongChasing = "LongChasing";
    public const string Evading = "Evading";
    public const string Channeling = "Channeling";
    public const string ToDie = "ToDie";
    public const string Chasing = "Chasing";
    public const string Attack = "Attack";
    public const string AutoAttack = "AutoAttack";
}
