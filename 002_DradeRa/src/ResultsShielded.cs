/*
 * Reports the count of abilities shielded as one result row and adds no spider entry.
 */
using static SpriteListSO;
using System.Collections.Generic;
using UnityEngine;

public class ResultsShielded : ResultsBase
{
  /// <summary>
  /// Starts at -1, and ToStatistics prints the number as it stands.
  /// </summary>
  public int AbilityShielded = -1;

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>
    {
      statName = "RESULT.ABILITIES_SHIELDED",
      result = AbilityShielded.ToString(),
      iconId = ResultsSpritesEnum.ShieldedTotal
    };
    statisticsList.Add(item);
  }
}
