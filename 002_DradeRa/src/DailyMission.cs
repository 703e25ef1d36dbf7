using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A daily mission wraps one Challenge, grants experience scaled by the player's level, and saves
/// under the "DailyMissions" subcollection.
/// </summary>
public class DailyMission : ChallengeClass
{
  /// <summary>
  /// static variable that setups the days created of challenges
  /// </summary>
  public static int currentDays = -1;
  #region variables
  /// <summary>
  /// Days when this daily mission was created
  /// </summary>
  public int CreatedDays { get; private set; }
  /// <summary>
  /// bool that represents if the mission is over
  /// </summary>
  private bool _isCompleted;
  /// <summary>
  /// Difficulty is the level of user profile
  /// </summary>
  private int _difficulty = PlayerDB.userData.level;
  /// <summary>
  /// Represents the days that this mission has been claimed
  /// </summary>
  private int _claimDays = -1;
  #endregion
  #region constructors
  /// <summary>
  /// CreatedDays takes the static day count at construction, so currentDays must be set before
  /// missions are built.
  /// </summary>
  public DailyMission(Challenge challenge, object[] data)
  {
    CreatedDays = currentDays;
    _difficulty = PlayerDB.userData.level;
    challenge.data = data;
    Challenge = challenge;
  }

  #endregion

  #region private functions
  /// <summary>
   /// Function that return the experience points rewarded for mission completed based on difficulty
   /// </summary>
   /// <returns>Experience points to reward</returns>
  private int Xp()
  {
    // Thresholds are strict: a level of exactly 150 earns 400, and 26 earns 40.
    if (_difficulty > 150) return 600;
    else if (_difficulty > 100) return 400;
    else if (_difficulty > 75) return 280;
    else if (_difficulty > 50) return 160;
    else if (_difficulty > 25) return 40;
    else return 20;
  }
  #endregion

  #region public functions
  public override bool UpdateProgress(ChallengeActivator activator, object data)
  {
    bool updated = false;
    // A finished challenge is not updated again, so extra results cannot change stored progress.
    if (Challenge.progress < 100)
    {
      updated = Challenge.UpdateProgress(activator, data);
      _isCompleted = (Challenge.progress == 100);
    }
    return updated;
  }

  public override void SetProgressData(Dictionary<string, object> fs)
  {
    // Missing fields default to 0, so a record without "claimDays" reads as claimed, since 0 is
    // above -1.
    CreatedDays = FSConverter.ToInt("createdDays", fs, 0);
    _difficulty = FSConverter.ToInt("difficulty", fs, 0);
    _isCompleted = FSConverter.ToBool("isCompleted", fs, false);
    _claimDays = FSConverter.ToInt("claimDays", fs, 0);
    IsClaimedReward = _claimDays > -1;

    // Every key beyond the four fixed fields must be a "progressData" entry; any other extra field
    // shifts the count and breaks the index lookup.
    int progressDataCount = fs.Count - 4; // restamos la cantidad de elementos que no son progressData (createdDays, difficulty, isCompleted, claimDays)
    for (int i = 0; i < progressDataCount; i++)
    {
      Challenge.progressData[i] = fs["progressData" + i];
    }

    // A claimed or completed mission shows 100 without recalculating, so later changes to the
    // objective do not reopen it.
    if (IsClaimedReward || _isCompleted)
    {
        Challenge.progress = 100;
    }
    else
    {
        Challenge.CalculateProgress();
    }
  }

  public override ChallengeFsStruct ChallengeFsStruct()
  {
    ChallengeFsStruct fsStruct;
    fsStruct.key = Challenge.key;
    fsStruct.subCollection = "DailyMissions";
    fsStruct.fs = new Dictionary<string, object>();
    fsStruct.fs.Add("createdDays", CreatedDays);
    fsStruct.fs.Add("difficulty", _difficulty);
    fsStruct.fs.Add("isCompleted", _isCompleted);
    // A value of -1 means unclaimed; SetProgressData relies on that sentinel.
    fsStruct.fs.Add("claimDays", _claimDays);

    // One entry per progressData slot, named "progressData0", "progressData1" and so on, matching
    // the loop in SetProgressData.
    int progressDataCount = Challenge.progressData.Count;
    for (int i = 0; i < progressDataCount; i++)
    {
      fsStruct.fs.Add("progressData" + i, Challenge.progressData[i]);
    }
    return fsStruct;
  }

  public override Reward GetReward()
  {
    return new Reward(RewardType.Xp, Xp());
  }

  /// <summary>
  /// The passed reward is ignored; experience is recomputed from the stored difficulty.
  /// </summary>
  public override bool ClaimReward(Reward reward)
  {
    IsClaimedReward = true;
    _claimDays = currentDays;
    PlayerDB.AddXp(Xp());

    PlayerDB.SaveClaimChallenge(this);
    return true;
  }
  #endregion
}
