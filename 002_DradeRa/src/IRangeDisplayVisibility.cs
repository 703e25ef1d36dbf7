/// <summary>
/// Tells whether a range display is currently visible.
/// </summary>
public interface IRangeDisplayVisibility
{
    bool IsVisible();
}
