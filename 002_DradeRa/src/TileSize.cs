/// <summary>
/// Defines the size of a tile
/// </summary>

public enum TileSize
{
    /// <summary>
    /// Full is the default, value 0.
    /// </summary>
    Full,   // 1x1 size
    Half    // 0.5x0.5 size
}
