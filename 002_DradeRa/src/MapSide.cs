/// <summary>
/// Red is 0, so default(MapSide) is Red rather than None.
/// </summary>
public enum MapSide
{
    Red,
    Blue,
    None
}
