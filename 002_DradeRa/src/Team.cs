/// <summary>
/// Teams as bit flags, so Blue | Red is 3; None is 0.
/// </summary>
public enum Team
{
    None           = 0,
    Blue           = 1 << 0,
    Red            = 1 << 1,
    Neutral        = 1 << 2,
}
