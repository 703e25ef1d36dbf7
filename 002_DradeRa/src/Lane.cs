public enum Lane
{
    /// <summary>
    /// MaxLanes, at 3, equals the number of real lanes before it, and None comes after it at 4.
    /// </summary>
    Top,
    Mid,
    Bot,
    MaxLanes,
    None
}
