/*
 * Describes one reward by type and optional value, lists the values it can resolve to, and applies
 * it to the player's save once claimed. A reward with no value is open: champion rewards draw on
 * the locked champions, either offering all of them or fixing one at random. SaveClaimedReward
 * needs the value set first, through construction, that random pick or direct assignment.
 */
using System.Collections.Generic;
using UnityEngine;

public class Reward
{
  public readonly RewardType type;
  public string value;

  public Reward(RewardType type, object value = null)
  {
    this.type = type;
    // Any object is stored as its ToString text, so an int XP amount becomes a numeric string.
    // Null leaves the value empty.
    if (value != null)
    {
      this.value = value.ToString();
    }
  }

  public List<string> AvailableRewardValues()
  {
    List<string> availableValues = new List<string>();
    // A fixed value comes back as the only option. Open rewards of non-champion types log an error
    // and return an empty list.
    if (string.IsNullOrEmpty(value))
    {
      switch (type)
      {
        case RewardType.Champion:
        case RewardType.Champion_Selectable:
          {
            availableValues = AvailableChampionsValues();
          }
          break;
        default:
          {
            Debug.LogError(string.Format(">>> AvailableRewardValues: {0} has not available rewards",type));
          }
          break;
      }
    }
    else
    {
      availableValues.Add(value);
    }
    
    return availableValues;
  }

  private List<string> AvailableChampionsValues()
  {
    List<string> availableValues = new List<string>();

    if (string.IsNullOrEmpty(value))
    {
      List<ChampionSO> champions = ChampionManager.GetLockedChampionList();

      // We only need champion key name for this info
      if (type == RewardType.Champion_Selectable)
      {
        for (int i = 0, count = champions.Count; i < count; i++)
        {
          availableValues.Add(champions[i].keyName);
        }
      }
      else if (champions.Count > 0)
      {
        // A random reward fixes its choice on the first call, so later calls return the same
        // champion. No champions locked leaves the value empty and returns no options.
        value = champions[Random.Range(0, champions.Count)].keyName;
        availableValues.Add(value);
      }
    }
    else
    {
      availableValues.Add(value);
    }

    return availableValues;
  }

  public bool SaveClaimedReward()
  {
    if (string.IsNullOrEmpty(value))
    {
      Debug.LogError(">>> SaveClaimedReward: value of reward is null");
      return false;
    }

    switch (type)
    {
      case RewardType.Xp:
        {
          // int.Parse throws if the stored text is not a whole number.
          PlayerDB.AddXp(int.Parse(value));
        }
        break;
      case RewardType.Champion:
      case RewardType.Champion_Selectable:
        {
          ChampionManager.UnlockChampion(value);
        }
        break;
      default:
        {
          Debug.LogError(string.Format("SaveClaimedReward: {0} not found.", type));
          return false;
        }
    }

    return true;
  }
}
