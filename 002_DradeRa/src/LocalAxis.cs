/// <summary>
/// Selects one of three local axes: X, Y or Z.
/// </summary>
public enum LocalAxis
{
    X,
    Y,
    Z
}
