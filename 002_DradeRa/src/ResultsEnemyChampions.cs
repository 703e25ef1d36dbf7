/*
 * Turns recorded enemy-champion counts into result rows and spider-chart entries for a results
 * screen. Every counter starts at -1, meaning not recorded, and ToStatistics appends to the
 * caller's lists only for counters that pass its checks. Ranged and melee champions each give one
 * text row showing killed over total and one spider percentage. Impacts received give a single
 * text row.
 */
using static SpriteListSO;
using System.Collections.Generic;
using UnityEngine;

public class ResultsEnemyChampions : ResultsBase
{
  /// <summary>
  /// -1 means not recorded, and zero is hidden too, because the impacts row needs a strictly
  /// positive count.
  /// </summary>
  public int enemyAttacksReceived = -1;

  public int enemyRangedChampionsKilled = -1;

  public int enemyRangedChampionsNotKilled = -1;

  public int enemyMeleeChampionsKilled = -1;

  public int enemyMeleeChampionsNotKilled = -1;

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();
    ResultSpiderStatisticData<ResultsSpritesEnum> item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>();

    if (enemyAttacksReceived > 0)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.RECEIVED_IMPACTS",
        result = enemyAttacksReceived.ToString(),
        iconId = ResultsSpritesEnum.Failure
      };
      statisticsList.Add(item);
    }

    // The total is killed plus not killed. With both left at -1 the sum is -2 and the pair is
    // skipped, while both recorded as 0 gives 0 and the row still shows.
    if (enemyRangedChampionsKilled + enemyRangedChampionsNotKilled >= 0)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.CHAMPIONS_KILLED_RANGED",
        result = EasingUtil.CombineStats(enemyRangedChampionsKilled, enemyRangedChampionsKilled + enemyRangedChampionsNotKilled),
        iconId = ResultsSpritesEnum.ChampionsKilled
      };
      statisticsList.Add(item);
      item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>()
      {
        percentage = EasingUtil.GetPercentage(enemyRangedChampionsKilled, enemyRangedChampionsKilled + enemyRangedChampionsNotKilled),
        iconId = ResultsSpritesEnum.ChampionsKilled
      };
      statisticsSpiderList.Add(item2);
    }

    // Melee follows the same rule as ranged, and both pairs share the ChampionsKilled icon.
    if (enemyMeleeChampionsKilled + enemyMeleeChampionsNotKilled >= 0)
    {
      item = new ResultStatisticData<ResultsSpritesEnum>
      {
        statName = "RESULT.CHAMPIONS_KILLED_MELEE",
        result = EasingUtil.CombineStats(enemyMeleeChampionsKilled, enemyMeleeChampionsKilled + enemyMeleeChampionsNotKilled),
        iconId = ResultsSpritesEnum.ChampionsKilled
      };
      statisticsList.Add(item);
      item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>()
      {
        percentage = EasingUtil.GetPercentage(enemyMeleeChampionsKilled, enemyMeleeChampionsKilled + enemyMeleeChampionsNotKilled),
        iconId = ResultsSpritesEnum.ChampionsKilled
      };
      statisticsSpiderList.Add(item2);
    }
  }
}
