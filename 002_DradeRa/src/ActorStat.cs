/// <summary>
/// Stats that belong to the actors
/// </summary>
public enum ActorStat
{
    /// <summary>
    /// Values are 0 and 1 implicitly, so inserting a stat above renumbers stored values.
    /// </summary>
    MovementSpeed,
    AttackSpeed,
}
