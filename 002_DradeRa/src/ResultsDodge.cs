/*
 * Shows dodge results. It adds a dodged-versus-total row and spider value when the counts were
 * recorded, and a longest-dodge row when that time was recorded.
 */
using System.Collections.Generic;

public class ResultsDodge : ResultsBase
{
    public float maximumDodgeTime = -1f;
    public int abilitiesDodged = -1;
    public int abilitiesReceived = -1;

    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList,
        ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> statInfo;
        ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum> spiderInfo;

        // With both counts still at -1 the sum is -2, so the rows are skipped. For example, 3
        // dodged and 1 received give a total of 4.
        if (((abilitiesDodged + abilitiesReceived) >= 0))
        {
            statInfo = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
            {
                statName = "RESULT.DODGED_SKILLSHOT",
                result = EasingUtil.CombineStats(abilitiesDodged, abilitiesDodged + abilitiesReceived),
                iconId = SpriteListSO.ResultsSpritesEnum.Dodge
            };
            statisticsList.Add(statInfo);

            spiderInfo = new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>
            {
                percentage = EasingUtil.GetPercentage(abilitiesDodged, abilitiesDodged + abilitiesReceived),
                iconId = SpriteListSO.ResultsSpritesEnum.Dodge
            };
            statisticsSpiderList.Add(spiderInfo);
        }

        // The trailing s in the format is literal text, so 1.5 shows as "1.50s".
        if (maximumDodgeTime >= 0)
        {
            statInfo = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
            {
                statName = "RESULT.MAX_DODGED_TIME",
                result = maximumDodgeTime.ToString("0.00s"),
                iconId = SpriteListSO.ResultsSpritesEnum.Time,
            };
            statisticsList.Add(statInfo);
        }
    }


}
