/// <summary>
/// Period selector of a leaderboard: the player's bests of all time, of the
/// month and of the week.
/// </summary>
public class RankingPeriodDropdown : ButtonDropdown<LeaderBoardPeriod>
{
    protected override void Awake()
    {
        base.Awake();

        // Each period is paired with the localization key of its label.
        SetOptions(new[] { (LeaderBoardPeriod.All, "COMMON.RANKING_PERIOD_ALL"),
                   (LeaderBoardPeriod.Month, "COMMON.RANKING_PERIOD_MONTH"),
                   (LeaderBoardPeriod.Week, "COMMON.RANKING_PERIOD_WEEK") });
    }
}
