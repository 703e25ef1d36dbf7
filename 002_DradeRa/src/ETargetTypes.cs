/// <summary>
/// Target kinds with explicit values; Null is 0 and the default, and Ability is 5.
/// </summary>
public enum ETargetTypes
{
    Null = 0,
    Click = 1,
    Key = 2,
    Minigame = 3,
    Minion = 4,
    Ability = 5
}
