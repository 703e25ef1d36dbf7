/*
 * Keeps last-hit results per minion type and converts between that list and flat dictionary keys.
 * Serialize writes two keys for each recognised minion key. Deserialize always rebuilds three
 * entries in soldier, mage, siege order. ToStatistics slots the entries by key before emitting
 * rows, so the minion key strings must match across all three methods.
 */
using static SpriteListSO;
using System.Collections.Generic;
using UnityEngine;

public class ResultsLasthit : ResultsBase
{
  public List<LastHitMinionData> lastHitMinionDatas;

  public override void Serialize(Dictionary<string, object> fs)
  {
    for (int i = 0, count = lastHitMinionDatas.Count; i < count; i++)
    {
      LastHitMinionData currentData = lastHitMinionDatas[i];

      // Entries with any other key are not saved. A repeated key would make Dictionary.Add throw
      // on the second write.
      switch (currentData.minionKey)
      {
        case "MINION.SOLDIER":
          fs.Add("lhSoldierMinion", currentData.correctlyLastHitted);
          fs.Add("totalLhSoldierMinion", currentData.totalDeadMinions);
          break;

        case "MINION.MAGE":
          fs.Add("lhMageMinion", currentData.correctlyLastHitted);
          fs.Add("totalLhMageMinion", currentData.totalDeadMinions);
          break;

        case "MINION.SIEGE":
          fs.Add("lhSiegeMinion", currentData.correctlyLastHitted);
          fs.Add("totalLhSiegeMinion", currentData.totalDeadMinions);
          break;
      }
    }
  }

  public override void Deserialize(Dictionary<string, object> fs)
  {
    lastHitMinionDatas = new List<LastHitMinionData>();

    // Entries are built whatever keys are present, so the list always has exactly three items
    // after loading.
    LastHitMinionData soldierData = new LastHitMinionData()
    {
      minionKey = "MINION.SOLDIER",
      correctlyLastHitted = FSConverter.ToInt("lhSoldierMinion", fs, 0, true),
      totalDeadMinions = FSConverter.ToInt("totalLhSoldierMinion", fs, 0, true)
    };
    LastHitMinionData mageData = new LastHitMinionData()
    {
      minionKey = "MINION.MAGE",
      correctlyLastHitted = FSConverter.ToInt("lhMageMinion", fs, 0, true),
      totalDeadMinions = FSConverter.ToInt("totalLhMageMinion", fs, 0, true)
    };
    LastHitMinionData siegeData = new LastHitMinionData()
    {
      minionKey = "MINION.SIEGE",
      correctlyLastHitted = FSConverter.ToInt("lhSiegeMinion", fs, 0, true),
      totalDeadMinions = FSConverter.ToInt("totalLhSiegeMinion", fs, 0, true)
    };

    lastHitMinionDatas.Add(soldierData);
    lastHitMinionDatas.Add(mageData);
    lastHitMinionDatas.Add(siegeData);
  }

  public void ToStatistics(ref List<ResultStatisticData<ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<ResultsSpritesEnum>> statisticsSpiderList)
  {
    ResultStatisticData<ResultsSpritesEnum> item = new ResultStatisticData<ResultsSpritesEnum>();
    ResultSpiderStatisticData<ResultsSpritesEnum> item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>();

    LastHitMinionData tempData;
    LastHitMinionData[] tempData2 = new LastHitMinionData[3];

    // Reads only the first three entries, so the list must hold at least three. An unknown key is
    // logged and fills no slot.
    for (int i = 0; i < 3; ++i)
    {
      tempData = lastHitMinionDatas[i];
      switch (tempData.minionKey)
      {
        case "MINION.SOLDIER":
          tempData2[0] = tempData;
          break;

        case "MINION.MAGE":
          tempData2[1] = tempData;
          break;

        case "MINION.SIEGE":
          tempData2[2] = tempData;
          break;

        default:
          Debug.LogError("DisplayStatistics: " + tempData.minionKey + " is a wrong key");
          break;
      }
    }

    ResultsSpritesEnum minionIconId = ResultsSpritesEnum.MeleeMinion;
    // Slot order fixes the output: index 0 is soldier, 1 is mage and 2 is siege, so the stat names
    // end in _0, _1 and _2.
    for (int i = 0; i < 3; ++i)
    {
      tempData = tempData2[i];

      // The postfix increment gives this row the current icon and then advances. Soldier gets
      // MeleeMinion, mage gets the next enum member and siege the one after, so the enum order
      // must match the slots.
      item = new ResultStatisticData<ResultsSpritesEnum>()
      {
        statName = string.Format("RESULT.MINIONS_KILLED_{0}", i),
        result = EasingUtil.CombineStats(tempData.correctlyLastHitted, tempData.totalDeadMinions),
        iconId = minionIconId++
      };
      statisticsList.Add(item);
      // The spider entry copies the row's icon instead of reading minionIconId, which has already
      // advanced.
      item2 = new ResultSpiderStatisticData<ResultsSpritesEnum>()
      {
        percentage = EasingUtil.GetPercentage(tempData.correctlyLastHitted, tempData.totalDeadMinions),
        iconId = item.iconId
      };
      statisticsSpiderList.Add(item2);
    }
  }
}
