/*
 * Collects the time lost on each smite and reports the average as one row. Values are added one at
 * a time and averaged on demand. The list itself is saved and loaded through the shared
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using static SpriteListSO;

public class ResultsSmite : ResultsBase
{
  private List<int> smiteLostTimeList = new List<int>();

  private int smiteLostTimeAverage;

  public void AddSmiteLostTime(int lostTime)
  {
    smiteLostTimeList.Add(lostTime);
  }

  public int GetSmiteLostTimeAverage()
  {
    int totalAverageToItem = 0;
    int numberOfIndividualCalculatedSmites = 0;

    // Negative entries are left out of both the sum and the count. For 100, -1 and 251 this gives
    // 351 over 2, and integer division yields 175.
    for (int i = 0; i < smiteLostTimeList.Count; ++i)
    {
      if (smiteLostTimeList[i] >= 0)
      {
        totalAverageToItem += smiteLostTimeList[i];
        numberOfIndividualCalculatedSmites++;
      }
    }

    // With no usable entries it returns 0 and leaves the cached average as it was.
    if (numberOfIndividualCalculatedSmites == 0)
    {
      return 0;
    }
    else
    {
      smiteLostTimeAverage = (totalAverageToItem / numberOfIndividualCalculatedSmites);
      return smiteLostTimeAverage;
    }
  }

  public override void Serialize(Dictionary<string, object> fs)
  {
    base.Serialize(fs);
    fs.Add("smiteLostTimeList", smiteLostTimeList);
  }

  public override void Deserialize(Dictionary<string, object> fs)
  {
    base.Deserialize(fs);
    // The stored object is cast back to List<int>, so a missing key or a different type under that
    // key throws.
    smiteLostTimeList = (List<int>)fs["smiteLostTimeList"];
  }

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();

    item = new ResultStatisticData<ResultsSpritesEnum>
    {
      statName = "COMMON.TIME_LOST",
      result = GetSmiteLostTimeAverage().ToString() + " ms",
      iconId = ResultsSpritesEnum.ReactionTime
    };
    statisticsList.Add(item);
  }
}
