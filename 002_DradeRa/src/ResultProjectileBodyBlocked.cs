/*
 * Shows the count of blocked abilities as one result statistic.
 */
using System.Collections.Generic;

public class ResultProjectileBodyBlocked : ResultsBase
{
    /// <summary>
    /// A -1 default marks the count as unset, so ResultsBase serialization leaves it out.
    /// </summary>
    public int AbilitiesBodyBlocked = -1;

    /// <summary>
    /// Adds one row only. The spider list is left untouched.
    /// </summary>
    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList,
        ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        var projectileStats = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.ABILITIES_BLOCKED",
            result = AbilitiesBodyBlocked.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.ShieldedTotal
        };
        statisticsList.Add(projectileStats);
    }
}
