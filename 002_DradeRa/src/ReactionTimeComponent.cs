/*
 * Defines the contract each reaction-test variant implements for ReactionTimeManager. Also defines
 * the WaitingData flags that a Waiting poll returns to end a round, report success or restart the
 * timer.
 */
using UnityEngine;

public struct WaitingData
{
    public bool isSuccessful;
    public bool roundHasEnded;
    public bool changeSprite;
    public bool startCounter;

    public string topLocalizationKey;
}

public abstract class ReactionTimeComponent : MonoBehaviour
{
    public abstract string StartTraining(ResultData resultData);
    public abstract WaitingData Waiting();
    public abstract ChangeData SetChange();
    public abstract void Initialize();
}
