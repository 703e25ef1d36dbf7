/*
 * Reports warmup click accuracy as clicks hit out of total clicks, with a matching spider entry.
 */
using static SpriteListSO;
using System.Collections.Generic;
using UnityEngine;

public class ResultsWarmupClicks : ResultsBase
{
  /// <summary>
  /// Both click counters start at -1 to mark them as not recorded.
  /// </summary>
  public int clickHits = -1;

  public int clickFailures = -1;
  public Delegates.VoidIntDelegate onClickHitsChanged;
  public Delegates.VoidIntDelegate onClickFailuresChanged;

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();
    ResultSpiderStatisticData<ResultsSpritesEnum> item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>();

    // Unrecorded counters sum to -2 and skip the row. 0 and 0 give a total of 0 and still add it,
    // and 18 hits with 2 failures show 18 of 20.
    if (clickHits + clickFailures >= 0)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.TOTAL_CLICKS",
        result = EasingUtil.CombineStats(clickHits, clickHits + clickFailures),
        iconId = ResultsSpritesEnum.Hit
      };
      statisticsList.Add(item);
      item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>
      {
        percentage = EasingUtil.GetPercentage(clickHits, clickHits + clickFailures),
        iconId = ResultsSpritesEnum.Hit
      };
      statisticsSpiderList.Add(item2);
    }
  }
}
