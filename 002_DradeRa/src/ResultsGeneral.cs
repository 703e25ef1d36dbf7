/*
 * Converts a session's general counters into result rows and spider entries. Each group has its
 * own test against the -1 defaults, so only recorded values appear. Rows are appended in a fixed
 * order: hit count, hit percentage, combo, reaction time, then precision.
 */
using System.Collections.Generic;
using static SpriteListSO;
using UnityEngine;

public class ResultsGeneral : ResultsBase
{
  public int hits = -1;

  public int failures = -1;

  public int maxCombo = -1;

  public int precision = -1;

  public float averageTime = -1f;

  public int wavesSurvived = -1;

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();
    ResultSpiderStatisticData<ResultsSpritesEnum> item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>();

    // Both at -1 sum to -2 and skip the group. Hits 8 and failures 2 give a total of 10, and 8 of
    // 10 feeds the count row, the percentage row and the spider entry.
    if (hits + failures >= 0)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.HITS",
        result = EasingUtil.CombineStats(hits, hits + failures),
        iconId = ResultsSpritesEnum.Hit
      };
      statisticsList.Add(item);
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.HITS_PERCENTAGE",
        result = string.Format("{0}%", EasingUtil.GetPercentage(hits, hits + failures)),
        iconId = ResultsSpritesEnum.Percentage
      };
      statisticsList.Add(item);
      item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>()
      {
        percentage = EasingUtil.GetPercentage(hits, hits + failures),
        iconId = ResultsSpritesEnum.Hit
      };
      statisticsSpiderList.Add(item2);
    }

    if (maxCombo >= 0)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.COMBO",
        result = maxCombo.ToString(),
        iconId = ResultsSpritesEnum.Combo
      };
      statisticsList.Add(item);
    }

    // Zero still shows. The float is joined to "ms" in its default string form, without rounding.
    if (averageTime >= 0f)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.REACTTIME",
        result = averageTime + "ms",
        iconId = ResultsSpritesEnum.ReactionTime
      };
      statisticsList.Add(item);
    }

    if (precision >= 0)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.PRECISION",
        result = precision + "%",
        iconId = ResultsSpritesEnum.Precision
      };
      statisticsList.Add(item);

      // Precision is already a 0–100 value, so it is passed as a part of 100 to reuse the same
      // percentage helper; for example 85 becomes 85 of 100.
      item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>()
      {
        percentage = EasingUtil.GetPercentage(precision, 100),
        iconId = ResultsSpritesEnum.Precision
      };
      statisticsSpiderList.Add(item2);
    }
  }
}
