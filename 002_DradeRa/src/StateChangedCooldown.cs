/*
 * Condition that fails when the controller is missing, or while the champion has been in
 * StateToCheck for less than cooldownDuration, and succeeds otherwise. A state-change handler,
 * subscribed on first start, records the moment the state is entered. It stays subscribed until
 * the behavior completes, so entries are still caught between runs of this task. OnUpdate compares
 * that moment with the clock chosen by useUnscaledTime.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Conditionals")]
[TaskDescription("Returns Success only if the specified state was entered at least X seconds ago. Tracks state changes even when not actively checking.")]
public class StateChangedCooldown : Conditional
{
    [Header("Input")]
    public SharedChampionController SelfController;
    public ActorStates StateToCheck;

    [Header("Cooldown")]
    public SharedFloat cooldownDuration = 1f;
    public SharedBool useUnscaledTime = false;

    private bool useEventTracking = true;
    private float lastEntryTime = float.NegativeInfinity;
    private ActorStates previousState = (ActorStates)(-1);
    private bool isSubscribed;

    private float Now => useUnscaledTime.Value ? Time.unscaledTime : Time.time;

    public override void OnAwake()
    {
        lastEntryTime = float.NegativeInfinity;
        previousState = (ActorStates)(-1);
        isSubscribed = false;
    }

    public override void OnStart()
    {
        if (SelfController?.Value == null)
            return;

        if (useEventTracking && !isSubscribed)
        {
            SelfController.Value.OnActorStateChanged += HandleStateChange;
            isSubscribed = true;
        }

        ActorStates currentState = SelfController.Value.GetState();
        previousState = currentState;

        // If the champion is already in the state and no entry has been recorded, the cooldown
        // counts from now.
        if (currentState == StateToCheck && lastEntryTime == float.NegativeInfinity)
            lastEntryTime = Now;
    }

    public override TaskStatus OnUpdate()
    {
        if (SelfController?.Value == null)
            return TaskStatus.Failure;

        // Being in any other state counts as success, not failure.
        if (SelfController.Value.GetState() != StateToCheck)
            return TaskStatus.Success;

        float elapsed = Now - lastEntryTime;
        // Example: with a cooldown of 1 and entry at 10 s, the check fails at 10.4 s and succeeds
        // from 11 s on.
        if (lastEntryTime == float.NegativeInfinity || elapsed >= cooldownDuration.Value)
            return TaskStatus.Success;

        return TaskStatus.Failure;
    }

    public override void OnEnd()
    {
    }

    public override void OnBehaviorComplete()
    {
        if (isSubscribed && SelfController?.Value != null)
        {
            SelfController.Value.OnActorStateChanged -= HandleStateChange;
            isSubscribed = false;
        }
    }

    private void HandleStateChange()
    {
        if (SelfController?.Value == null)
            return;

        ActorStates currentState = SelfController.Value.GetState();
        // Only a transition into the state restarts the timer; repeated notifications while
        // staying in it do not.
        if (previousState != StateToCheck && currentState == StateToCheck)
            lastEntryTime = Now;

        previousState = currentState;
    }

    public override void OnReset()
    {
        SelfController = null;
        StateToCheck = ActorStates.None;
        cooldownDuration = 1f;
        useUnscaledTime = false;
        useEventTracking = true;
    }
}
