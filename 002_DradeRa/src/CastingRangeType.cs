/// <summary>
/// Casting type reference point
/// </summary>
public enum CastingRangeType
{
    /// <summary>
    /// CENTER is 0, so an unset range type measures from the center.
    /// </summary>
    CENTER,
    EDGE
}
