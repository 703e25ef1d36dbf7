/// <summary>
/// CC kinds; Slow, fixed at 0, is the only member and the default value.
/// </summary>
public enum CCType
{
    Slow = 0,
}
