/*
 * Challenge holds a key, a type, its parameter data, a list of progress values and a progress
 * percentage, and subclasses supply the description and the progress rules. ChallengeClass wraps a
 * Challenge and adds reward claiming, dictionary storage and an update event for listeners.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Challenge
{
    public enum SufixType
    {
        None,
        min,
        max
    }

    public string key;
    public ChallengeType type;
    public object[] data;

    public List<object> progressData = new List<object>();
    public int progress = 0; // 0 : 100

    public abstract string GetDescription();

    public abstract void CalculateProgress();

    public abstract bool UpdateProgress(ChallengeActivator activator, object data);
}

public abstract class ChallengeClass
{
    public delegate void OnUpdateChallengeDelegate();
    /// <summary>
    /// Only Refresh can raise this event, because an event can be invoked only inside the class
    /// that declares it.
    /// </summary>
    public event OnUpdateChallengeDelegate OnUpdateChallenge;

    public Challenge Challenge { get; protected set; }

    public bool IsClaimedReward { get; protected set; } = false;

    public abstract void SetProgressData(Dictionary<string, object> fs);

    public abstract bool UpdateProgress(ChallengeActivator activator, object data);

    public abstract Reward GetReward();

    public abstract bool ClaimReward(Reward reward);

    public abstract ChallengeFsStruct ChallengeFsStruct();

    public void Refresh()
    {
        OnUpdateChallenge?.Invoke();
    }
}
