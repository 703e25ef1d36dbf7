/// <summary>
/// Cursor sprite choices; Windows is fixed at -1, so Default becomes 0, Allies 1, Enemies 2 and
/// MoveAttack 3.
/// </summary>
public enum CursorSprite
{
    Windows = -1,
    Default,
    Allies,
    Enemies,
    MoveAttack,
}
