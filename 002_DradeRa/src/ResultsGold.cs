/*
 * Holds gold results and saves them by reflection into a nested dictionary under "goldResults".
 * The TotalGold and GoldLost properties update their backing fields and notify subscribers with
 * the new value. Serialize and Deserialize read and write the fields directly. ToStatistics
 * reports only the total gold as a text row.
 */
using static SpriteListSO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class ResultsGold : ResultsBase
{
  private int totalGold = -1;

  private int goldLost = -1;

  public int goldPerSecond = -1;
  public Delegates.VoidIntDelegate onGoldLostChanged;
  public Delegates.VoidIntDelegate onTotalGoldWonChanged;

  public int TotalGold
  {
    get { return totalGold; }
    set
    {
      totalGold = value;
      // The callback fires on every assignment, even when the value is unchanged.
      if (onTotalGoldWonChanged != null)
      {
        onTotalGoldWonChanged(value);
      }
    }
  }

  public int GoldLost
  {
    get { return goldLost; }

    set
    {
      goldLost = value;
      if (onGoldLostChanged != null)
      {
        onGoldLostChanged(value);
      }
    }
  }

  public override void Serialize(Dictionary<string, object> fs)
  {
    var goldDictionaryResults = new Dictionary<string, object>();
    // Reflection finds public and private instance fields, so totalGold, goldLost and goldPerSecond
    // are saved.
    var intFields = GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.GetValue(this) is int);
    intFields.ForEach((x) =>
    {
      // Fields still at the -1 default are not written, so the stored dictionary holds only
      // recorded values.
      if ((int)x.GetValue(this) >= 0)
      {
        goldDictionaryResults.Add(x.Name, x.GetValue(this));
      }
    });

    // Dictionary.Add throws if the caller's dictionary already has this key.
    fs.Add("goldResults", goldDictionaryResults);
  }

  public override void Deserialize(Dictionary<string, object> fs)
  {
    var goldDictionaryResults = FSConverter.ToDictionary("goldResults", fs, true);

    var intFields = GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.GetValue(this) is int);
    intFields.ForEach((x) =>
    {
      // Only names present in the stored dictionary are assigned, and absent ones keep their
      // current value. Writing through FieldInfo.SetValue skips the property setters, so loading
      // never raises the change callbacks.
      if (FSConverter.ExistsInDatabase(x.Name, goldDictionaryResults))
      {
        x.SetValue(this, FSConverter.ToInt(x.Name, goldDictionaryResults, 0, true));
      }
    });
  }

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();
    ResultSpiderStatisticData<ResultsSpritesEnum> item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>();

    item = new ResultStatisticData<ResultsSpritesEnum>
    {
      statName = "RESULT.GOLD",
      result = totalGold.ToString(),
      iconId = ResultsSpritesEnum.Gold
    };
    statisticsList.Add(item);

    statisticsSpiderList.Add(item2);
  }
}
