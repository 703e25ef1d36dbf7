/// <summary>
/// Notified when it is placed in a tile layout, and told whether it sits alone in its row.
/// </summary>
public interface IConfigTilePlacement
{
    void OnTiled(bool aloneInRow);
}
