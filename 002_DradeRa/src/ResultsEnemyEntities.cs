/*
 * Reports enemy entities killed out of killed plus failed as one text row and one spider
 * percentage. The localisation key can be swapped at runtime.
 */
using static SpriteListSO;
using System.Collections.Generic;
using UnityEngine;

public class ResultsEnemyEntities : ResultsBase
{
  /// <summary>
  /// Appended to "RESULT." to form the stat name. SetCustomEntityResultString replaces it, so it
  /// must be called before ToStatistics to take effect.
  /// </summary>
  private string _entityKey = "MINIONS_KILLED";
  public int entitiesKilled = -1;
  public int entitiesFailed = -1;

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();
    ResultSpiderStatisticData<ResultsSpritesEnum> item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>();

    // Unlike most other results, this row and its spider entry are added unconditionally.
    item = new ResultStatisticData<ResultsSpritesEnum>
    {
      statName = "RESULT." + _entityKey,
      result = EasingUtil.CombineStats(entitiesKilled, entitiesKilled + entitiesFailed),
      iconId = ResultsSpritesEnum.LastHit
    };
    statisticsList.Add(item);
    item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>()
    {
      percentage = EasingUtil.GetPercentage(entitiesKilled, entitiesKilled + entitiesFailed),
      iconId = ResultsSpritesEnum.LastHit
    };
    statisticsSpiderList.Add(item2);
  }

  public void SetCustomEntityResultString(string customString)
  {
    _entityKey = customString;
  }
}
