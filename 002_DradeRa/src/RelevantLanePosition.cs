/// <summary>
/// Represents notable points along a minion lane for macro-task evaluation.
/// </summary>
public enum RelevantLanePosition
{
    /// <summary>
    /// Turrets are listed outer first; the order does not follow the lane's position.
    /// </summary>
    Tier2Turret,
    Tier1Turret,
    LaneStart,
    LaneEnd,
    Spawn,
    Center
}
