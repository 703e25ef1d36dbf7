/*
 * Reports a smite exercise as hits out of a fixed three plus up to three reaction times. Each time
 * is multiplied by 1000 and rounded into milliseconds, and a time of -1 hides its row.
 */
using System.Collections.Generic;
using UnityEngine;
using static SpriteListSO;

public class ResultsSmitePro : ResultsBase
{
  public int smitesHit;
  public int smitesStolen;
  public float reactionTime1;
  public float reactionTime2;
  public float reactionTime3;

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();

    // The total is fixed at 3 rather than counted, so smitesHit is always shown against three.
    item = new ResultStatisticData<ResultsSpritesEnum>
    {
      statName = "RESULT.SMITES_HIT",
      result = EasingUtil.CombineStats(smitesHit, 3),
      iconId = ResultsSpritesEnum.Precision
    };
    statisticsList.Add(item);

    // Only an exact -1 hides the row. The fields start at 0, so an unset time shows as "0ms". A
    // time of 0.2346 becomes 234.6 and reads "235ms".
    if (reactionTime1 != -1)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.SMITEREACTTIME1",
        result = Mathf.Round(reactionTime1 * 1000) + "ms",
        iconId = ResultsSpritesEnum.ReactionTime
      };
      statisticsList.Add(item);
    }

    if (reactionTime2 != -1)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.SMITEREACTTIME2",
        result = Mathf.Round(reactionTime2 * 1000) + "ms",
        iconId = ResultsSpritesEnum.ReactionTime
      };
      statisticsList.Add(item);
    }

    if (reactionTime3 != -1)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.SMITEREACTTIME3",
        result = Mathf.Round(reactionTime3 * 1000) + "ms",
        iconId = ResultsSpritesEnum.ReactionTime
      };
      statisticsList.Add(item);
    }
  }
}
