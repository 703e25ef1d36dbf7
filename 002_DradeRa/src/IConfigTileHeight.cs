/// <summary>
/// Returns the tile height an element prefers when it is laid out at a given width.
/// </summary>
public interface IConfigTileHeight
{
    float PreferredTileHeight(float width);
}
