/// <summary>
/// Leaderboard time windows: all time, month or week.
/// </summary>
public enum LeaderBoardPeriod
{
    All,
    Month,
    Week,
}
