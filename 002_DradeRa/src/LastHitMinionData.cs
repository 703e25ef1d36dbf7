/// <summary>
/// Pairs a minion key with its count of correct last hits and its total count of dead minions.
/// </summary>
public struct LastHitMinionData
{
    public string minionKey;
    public int correctlyLastHitted;
    public int totalDeadMinions;
}
