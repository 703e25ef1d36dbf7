/*
 * Wraps a challenge together with a reward. UpdateProgress forwards events to the challenge until
 * its progress reaches 100. SetProgressData and ChallengeFsStruct load and save the state as a
 * flat dictionary of isCompleted, claimedRewardValue and progressData0..n. ClaimReward records the
 * value actually granted, and a non-empty claimedRewardValue is what marks the reward as claimed.
 */
using System.Collections.Generic;
using UnityEngine;

public class UgReward : ChallengeClass
{

  #region variables
  /// <summary>
  /// Reward for miniChallenge
  /// </summary>
  private Reward _reward;
  /// <summary>
  /// bool that represents if the reward is over
  /// </summary>
  private bool _isCompleted;
  /// <summary>
  /// Descriptor of claimed reward
  /// </summary>
  private string _claimedRewardValue = "";
  #endregion

  #region constructors
  public UgReward(Challenge challenge, object[] data, Reward reward)
  {
    challenge.data = data;
    Challenge = challenge;
    _reward = reward;
  }

  #endregion

  #region public functions
  public override bool UpdateProgress(ChallengeActivator activator, object data)
  {
    bool updated = false;
    // Once progress reaches 100, events are no longer forwarded, so the progress data stays fixed.
    if (Challenge.progress < 100)
    {
      updated = Challenge.UpdateProgress(activator, data);
      _isCompleted = (Challenge.progress == 100);
    }
    return updated;
  }

  public override void SetProgressData(Dictionary<string, object> fs)
  {
    _isCompleted = FSConverter.ToBool("isCompleted", fs, false);
    _claimedRewardValue = FSConverter.ToString("claimedRewardValue", fs, "");
    IsClaimedReward = !string.IsNullOrEmpty(_claimedRewardValue);

    // Every stored key beyond the two fixed ones is read as progressData0, progressData1 and so
    // on. Each index must already exist in the challenge's progressData list, or the assignment
    // throws.
    int progressDataCount = fs.Count - 2; // restamos la cantidad de elementos que no son progressData (isCompleted, claimedRewardValue)
    for (int i = 0; i < progressDataCount; i++)
    {
      Challenge.progressData[i] = fs["progressData" + i];
    }

    // Claimed or completed rewards are set to 100 instead of being recomputed, so they stay
    // finished whatever the stored progress values are.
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
    fsStruct.subCollection = "UgRewards";
    fsStruct.fs = new Dictionary<string, object>();
    fsStruct.fs.Add("isCompleted", _isCompleted);
    fsStruct.fs.Add("claimedRewardValue", _claimedRewardValue);

    int progressDataCount = Challenge.progressData.Count;
    for (int i = 0; i < progressDataCount; i++)
    {
      fsStruct.fs.Add("progressData" + i, Challenge.progressData[i]);
    }
    return fsStruct;
  }

  public override Reward GetReward()
  {
    // Before claiming, the configured reward is reported; after claiming, the stored claimed value
    // takes its place.
    if (!IsClaimedReward)
        return new Reward(_reward.type, _reward.value);
    else
        return new Reward(_reward.type, _claimedRewardValue);
  }

  public override bool ClaimReward(Reward reward)
  {
    // An empty value is refused because SetProgressData treats an empty claimedRewardValue as
    // unclaimed after the next load.
    if (string.IsNullOrEmpty(reward.value))
    {
        Debug.LogError(">>> ClaimReward: reward value is null");
        return false;
    }

    IsClaimedReward = true;
    /// asignar a la recompensa el valor que se obtuvo de manera aleatoria
    _claimedRewardValue = reward.value;

    // The claimed flag and value are set before the reward and this challenge are saved.
    reward.SaveClaimedReward();

    PlayerDB.SaveClaimChallenge(this);

    return true;
  }
  #endregion
}
