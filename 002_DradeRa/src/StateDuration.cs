/*
 * Measures how long the champion has been in its current state and, when that state is
 * StateToCheck, compares the elapsed time against durationSeconds. The entry time and last
 * observed state persist across task runs. OnStart restarts the timer only when the state has
 * changed, and OnUpdate restarts it again if the state changes between ticks. Any state other than
 * StateToCheck succeeds outright.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Conditionals")]
[TaskDescription("Checks how long SelfController has been in StateToCheck.")]
public class StateDuration : Conditional
{
    public enum CompareMode
    {
        LessThan,      // passes while elapsed < durationSeconds
        GreaterOrEqual // passes when elapsed >= durationSeconds
    }

    [Header("Input")]
    public SharedChampionController SelfController;
    public ActorStates StateToCheck;

    [Header("Timing")]
    public SharedFloat durationSeconds = 0.25f;
    public CompareMode comparison = CompareMode.GreaterOrEqual;
    public SharedBool useUnscaledTime = false;

    /// <summary>
    /// -1 marks the timer as not yet seeded.
    /// </summary>
    private float _stateEnteredTime = -1f;
    private ActorStates _lastObservedState = ActorStates.None;

    /// <summary>
    /// Unscaled time keeps counting when Time.timeScale is slowed or zero.
    /// </summary>
    private float Now => useUnscaledTime.Value ? Time.unscaledTime : Time.time;

    public override void OnStart()
    {
        if (SelfController == null || SelfController.Value == null)
        {
            Debug.LogWarning($"{nameof(StateDuration)}: SelfController is null.");
            _stateEnteredTime = -1f;
            return;
        }

        // Restarting the task while the state is unchanged keeps the old entry time, so the
        // duration carries across restarts.
        if (_lastObservedState != SelfController.Value.GetState())
        {
            _lastObservedState = SelfController.Value.GetState();
            _stateEnteredTime = Now;
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (SelfController == null || SelfController.Value == null)
            return TaskStatus.Failure;

        var currentState = SelfController.Value.GetState();

        // Seed first tick (in case OnStart didn’t catch it)
        if (_stateEnteredTime < 0f)
            _stateEnteredTime = Now;

        // Interruption reset: if state changed since OnStart/last tick, reset timer and redo the check
        if (currentState != _lastObservedState)
        {
            _lastObservedState = currentState;
            _stateEnteredTime = Now;
        }

        // Not in the state to check → succeed
        if (currentState != StateToCheck)
            return TaskStatus.Success;

        // Example: entered at 10.0, now 10.3, threshold 0.25 gives elapsed 0.3. GreaterOrEqual
        // passes and LessThan fails.
        var elapsed = Now - _stateEnteredTime;
        // A negative duration acts as 0, so GreaterOrEqual then always passes in the checked
        // state.
        var threshold = Mathf.Max(0f, durationSeconds.Value);

        var pass = comparison == CompareMode.LessThan
            ? elapsed < threshold
            : elapsed >= threshold;

        return pass ? TaskStatus.Success : TaskStatus.Failure;
    }

    public override void OnReset()
    {
        durationSeconds = 0.25f;
        comparison = CompareMode.GreaterOrEqual;
        useUnscaledTime = false;
        // Clearing the timer and state makes the next OnStart record a fresh entry.
        _stateEnteredTime = -1f;
        _lastObservedState = ActorStates.None;
    }
}
