/// <summary>
/// LEFT is 0, so an unset Minimap value reads as LEFT, not NONE.
/// </summary>
public enum Minimap
{
    LEFT,
    RIGHT,
    NONE
}
