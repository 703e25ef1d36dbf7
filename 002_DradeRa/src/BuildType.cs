/// <summary>
/// Build kinds Development, Beta and Live, numbered 0 to 2 in that order.
/// </summary>
public enum BuildType
{
    Development,
    Beta,
    Live
}
