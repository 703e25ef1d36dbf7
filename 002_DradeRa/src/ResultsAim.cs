/*
 * Turns ability hit and miss counts into one statistics row and one spider-chart percentage.
 */
using System.Collections.Generic;

public class ResultsAim : ResultsBase
{
    /// <summary>
    /// -1 marks the counts as unset, so ResultsBase serialization skips them.
    /// </summary>
    public int abilityHits = -1;
    public int abilityMisses = -1;

    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList,
        ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> aim;
        ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum> aimSpider;

        aim = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.ABILITIES_HIT",
            result = EasingUtil.CombineStats(abilityHits, abilityHits + abilityMisses),
            iconId = SpriteListSO.ResultsSpritesEnum.Precision
        };
        statisticsList.Add(aim);

        aimSpider = new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            percentage = EasingUtil.GetPercentage(abilityHits, abilityHits + abilityMisses),
            iconId = SpriteListSO.ResultsSpritesEnum.Precision
        };
        statisticsSpiderList.Add(aimSpider);
    }
}
