/*
 * Reports how many hits the ally received as one result row with the failure icon.
 */
using static SpriteListSO;
using System.Collections.Generic;
using UnityEngine;

public class ResultsPeelingAlly : ResultsBase
{
  /// <summary>
  /// Has no -1 sentinel: it starts at 0 and the row is always added.
  /// </summary>
  public int HitsReceivedByAlly;

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>
    {
      statName = "RESULT.HITS_RECIEVED_BY_ALLY",
      result = HitsReceivedByAlly.ToString(),
      iconId = ResultsSpritesEnum.Failure
    };
    statisticsList.Add(item);
  }
}
