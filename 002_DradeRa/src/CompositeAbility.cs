/*
 * Runs a list of child abilities as one ability. Execute starts a coroutine that casts each stage
 * in order, gates it on conditions about earlier stages' hits and outcomes, and advances at once,
 * after a delay, or when the stage reports it finished. Each stage's hits and outcome go into a
 * per-run record fed by hooks bound in Start, and those records drive later conditions, hit-target
 * aiming and the final hit-or-miss event. Caster lockouts are taken when a chain starts and
 * released by RunChain's tail or by StopChain, whichever ends it. Indicators and range come from
 * the primary stage's ability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositeAbility : BaseAbility
{
    /// <summary>
    /// Per-run bookkeeping for one stage, made fresh in RunStage each time the stage casts. Hit
    /// comes from the on-hit callback, ActorsHit from the actor-hit event, and Outcome from
    /// OnExecutionFinished; Outcome stays null while the stage is still running.
    /// </summary>
    private class StageRecord
    {
        public readonly List<StageActorHit> ActorsHit = new List<StageActorHit>();
        public bool Hit;
        public CastOutcome? Outcome;

        /// <summary>
        /// ActorType.None asks only whether the stage reported any hit, while any other value asks
        /// whether a recorded actor shares a flag with it.
        /// </summary>
        public bool HasHit(ActorType actorTypes)
        {
            return actorTypes == ActorType.None
                ? Hit
                : ActorsHit.Any(hit => hit.Matches(actorTypes));
        }

        /// <summary>
        /// Searches from the end so the newest matching actor wins; with ActorType.None every
        /// recorded actor qualifies.
        /// </summary>
        public bool TryGetLastHit(ActorType actorTypes, out StageActorHit lastHit)
        {
            var index = ActorsHit.FindLastIndex(hit =>
                actorTypes == ActorType.None || hit.Matches(actorTypes));
            lastHit = index < 0 ? default : ActorsHit[index];
            return index >= 0;
        }
    }

    /// <summary>
    /// What one stage actually hit. The actor's transform is read at the moment
    /// the stage reported the hit, so a conditional stage can aim at a target
    /// that has since been freed.
    /// </summary>
    private readonly struct StageActorHit
    {
        public readonly Actor Actor;
        public readonly ActorType Type;
        public readonly Vector3 Position;

        public StageActorHit(Actor actor)
        {
            Actor = actor;
            // Actors without ActorDataSo are stored with ActorType.None.
            Type = actor.ActorDataSo ? actor.ActorDataSo.ActorType : ActorType.None;
            Position = actor.transform.position;
        }

        /// <summary>
        /// True when the flag sets share any bit, so Minion against Minion | Champion matches and
        /// Monster does not.
        /// </summary>
        public bool Matches(ActorType actorTypes)
        {
            return (Type & actorTypes) != 0;
        }
    }

    /// <summary>
    /// Cast in list order. Conditions and target sources should name earlier stages, which Start
    /// checks.
    /// </summary>
    [SerializeField] private List<AbilityStage> _stages = new List<AbilityStage>();

    /// <summary>
    /// Out-of-range values leave PrimaryStageAbility null, so indicators fall back to this
    /// ability's own manager and the range handler reports 0.
    /// </summary>
    [SerializeField]
    [Tooltip(
        "The stage that states the composite's reach, and the one PrimaryStageOnly scores on.")]
    private int _primaryStageIndex;

    [SerializeField] private CompositeHitPolicy _hitPolicy;

    [SerializeField]
    [Tooltip(
        "States the caster cannot enter while the chain runs, released when it ends or aborts.")]
    private List<ActorStates> _lockedStatesWhileRunning = new List<ActorStates>();

    [Tooltip(
        "Movement states the caster cannot enter while the chain runs. Leave Dashing out when a stage dashes.")]
    [SerializeField]
    private List<ActorMovementStates> _lockedMovementStatesWhileRunning =
        new List<ActorMovementStates>();

    [SerializeField] private bool _lockFlashWhileRunning;

    /// <summary>
    /// Cleared at each Execute. A stage with no entry has not cast in the current run, so
    /// conditions on it fail.
    /// </summary>
    private readonly Dictionary<AbilityStage, StageRecord> _records =
        new Dictionary<AbilityStage, StageRecord>();

    /// <summary>
    /// Stages that have cast and not yet raised OnExecutionFinished; at chain end, those marked
    /// EndsWithChain are cancelled.
    /// </summary>
    private readonly List<AbilityStage> _stagesStillRunning = new List<AbilityStage>();

    private CastData _originalCast;
    /// <summary>
    /// Together with the next two fields, this lets OnStageFinished hand an AtEnd stage's result
    /// back to the waiting coroutine.
    /// </summary>
    private AbilityStage _awaitedStage;
    private bool _awaitedStageReported;
    private CastOutcome _awaitedStageOutcome;
    /// <summary>
    /// Non-null while a chain runs, which tells Execute and CasteableInterrupt whether there is a
    /// chain to stop.
    /// </summary>
    private Coroutine _chainRoutine;

    public BaseAbility PrimaryStageAbility => GetStage(_primaryStageIndex)?.Ability;

    public override PreCasteableIndicatorManager IndicatorManager =>
        PrimaryStageAbility != null ? PrimaryStageAbility.IndicatorManager : _indicatorManager;

    /// <summary>
    /// Wires each assigned stage once: it inherits the composite's effects, and both hit hooks
    /// write to that stage's record.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        for (var i = 0; i < _stages.Count; i++)
        {
            var stage = _stages[i];
            if (!stage.Ability)
            {
                Debug.LogError(
                    ">>>CompositeAbility: " + name + " has a stage with no ability assigned.");
                continue;
            }

            stage.Ability.InheritEffects(_effects);
            // The closures capture the loop's local stage, so each hook reaches its own stage's
            // record.
            stage.Ability.AddCallbackOnHitAbility(() => RegisterStageHit(stage));
            stage.Ability.OnAbilityActorHitEvent += actor => RegisterStageActorHit(stage, actor);

            ValidateStageReferences(i, stage);
        }
    }

    public override void InitializeAbilityIndicators(float extraRange = 0f)
    {
        PrimaryStageAbility?.InitializeAbilityIndicators(extraRange);
    }

    public override void UpdateAbilityIndicators()
    {
        PrimaryStageAbility?.UpdateAbilityIndicators();
    }

    /// <summary>
    /// With no stages it returns without raising OnExecutionFinished. A cast during a running chain
    /// first ends the old chain as interrupted, with its hit or miss reported, before the state is
    /// cleared.
    /// </summary>
    public override void Execute(CastData castData)
    {
        if (_stages.Count == 0)
        {
            Debug.LogError(">>>CompositeAbility: " + name + " was cast with no stages.");
            return;
        }

        if (_chainRoutine != null)
        {
            StopChain();
        }

        _originalCast = castData;
        _records.Clear();
        _stagesStillRunning.Clear();

        // Paired with SetLockouts(false) in RunChain's tail or in StopChain.
        SetLockouts(true);
        _chainRoutine = StartCoroutine(RunChain());
    }

    public override void CasteableInterrupt()
    {
        if (_chainRoutine != null)
        {
            StopChain();
        }
    }

    public override void CancelExecution()
    {
        CasteableInterrupt();
    }

    /// <summary>
    /// Each pass skips stages without an ability, checks conditions, builds cast data, casts, and
    /// then waits according to Advance. A failed EndChain condition or an aborting AtEnd stage
    /// stops the loop early. The tail then cancels leftover stages, releases lockouts, reports hit
    /// or miss and raises the finished event.
    /// </summary>
    private IEnumerator RunChain()
    {
        var aborted = false;
        var ended = false;

        for (var i = 0; i < _stages.Count && !(aborted || ended); i++)
        {
            var stage = _stages[i];
            if (!stage.Ability) continue;

            // An empty condition list passes, since All over no items is true. On failure,
            // EndChain stops the loop and any other policy skips only this stage.
            if (!stage.Conditions.All(IsConditionMet))
            {
                ended = stage.OnConditionFailed == StageConditionFailPolicy.EndChain;
                continue;
            }

            if (!TryBuildStageCastData(stage, out var stageCast))
            {
                Debug.LogError(">>>CompositeAbility: " + name + " found nothing to cast " +
                               stage.Ability.name + " at and skipped it. " +
                               "A StageHitTarget stage wants a Hit condition on its target source.");
                continue;
            }

            // Set, and the flag reset, before RunStage, so a stage that finishes synchronously
            // inside Cast is still captured. Stages that are not AtEnd leave this null and only
            // record their outcome.
            _awaitedStage = stage.Advance == StageAdvanceMode.AtEnd ? stage : null;
            _awaitedStageReported = false;

            RunStage(stage, stageCast);

            switch (stage.Advance)
            {
                // Moves to the next stage in the same frame and leaves this one running in
                // _stagesStillRunning.
                case StageAdvanceMode.Deferred:
                    break;
                case StageAdvanceMode.AfterDelay:
                    yield return new WaitForSeconds(stage.Delay);
                    break;
                case StageAdvanceMode.AtEnd:
                    yield return WaitForStage(stage);
                    // Aborts on a timeout, which leaves the flag unset, or on an Interrupted
                    // outcome under the Abort policy; an interruption under another policy
                    // continues the chain.
                    aborted = !_awaitedStageReported ||
                              _awaitedStageOutcome == CastOutcome.Interrupted &&
                              stage.OnInterrupt == StageInterruptPolicy.Abort;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(stage.Advance), stage.Advance, null);
            }
        }

        // Cleared first so a late finish from a cancelled stage fails the awaited check in
        // OnStageFinished.
        _awaitedStage = null;
        _chainRoutine = null;

        CancelStagesStillRunning();
        SetLockouts(false);
        ReportOutcome(aborted);

        NotifyExecutionFinished(aborted ? CastOutcome.Interrupted : CastOutcome.Completed);
    }

    /// <summary>
    /// Polls each frame until OnStageFinished sets the flag. A Timeout of 0 or less waits
    /// indefinitely; otherwise scaled frame time accumulates, so Timeout 2 at 60 fps gives up after
    /// about 120 frames.
    /// </summary>
    private IEnumerator WaitForStage(AbilityStage stage)
    {
        var elapsed = 0f;
        while (!_awaitedStageReported)
        {
            if (stage.Timeout > 0 && elapsed >= stage.Timeout)
            {
                Debug.LogError(
                    $">>>CompositeAbility: {name} waited {stage.Timeout}s for {stage.Ability.name} " +
                    "to report it resolved and it never did. " +
                    "A stage advanced AtEnd has to raise OnExecutionFinished on every path out of its cast.");
                yield break;
            }

            elapsed += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// The record and the finished handler exist before StartCasting and Cast, so hits and a
    /// synchronous finish during the cast are recorded.
    /// </summary>
    private void RunStage(AbilityStage stage, CastData stageCast)
    {
        var ability = stage.Ability;
        _records[stage] = new StageRecord();
        _stagesStillRunning.Add(stage);

        // Declared before assignment so the lambda can detach itself after the one finish it
        // handles.
        Delegates.VoidTDelegate<CastOutcome> onFinished = null;
        onFinished = outcome =>
        {
            ability.OnExecutionFinished -= onFinished;
            OnStageFinished(stage, outcome);
        };

        ability.OnExecutionFinished += onFinished;

        if (!string.IsNullOrEmpty(stage.AnimationKey))
        {
            Owner.AnimatorController?.OnAbilityStageStarted(stage.AnimationKey);
        }

        ability.StartCasting(stageCast);
        ability.Cast(stageCast);
    }

    /// <summary>
    /// Only the awaited stage's first report sets the shared flag and outcome; other stages only
    /// update their own record.
    /// </summary>
    private void OnStageFinished(AbilityStage stage, CastOutcome outcome)
    {
        _stagesStillRunning.Remove(stage);

        if (_records.TryGetValue(stage, out var record))
        {
            record.Outcome = outcome;
        }

        if (stage != _awaitedStage || _awaitedStageReported)
        {
            return;
        }

        _awaitedStageReported = true;
        _awaitedStageOutcome = outcome;
    }

    /// <summary>
    /// Repeats RunChain's tail, which no longer runs once StopCoroutine ends the coroutine; the
    /// chain here is scored as aborted and finishes Interrupted.
    /// </summary>
    private void StopChain()
    {
        StopCoroutine(_chainRoutine);
        _chainRoutine = null;
        _awaitedStage = null;

        CancelStagesStillRunning();
        SetLockouts(false);
        ReportOutcome(true);

        NotifyExecutionFinished(CastOutcome.Interrupted);
    }

    private void CancelStagesStillRunning()
    {
        // Copied and cleared before cancelling, because a finish raised during CancelExecution
        // removes from this list through OnStageFinished. Stages without EndsWithChain keep
        // running past the chain's end.
        var stillRunning = _stagesStillRunning.ToArray();
        _stagesStillRunning.Clear();

        foreach (var stage in stillRunning)
        {
            if (stage.EndsWithChain)
            {
                stage.Ability.CancelExecution();
            }
        }
    }

    /// <summary>
    /// When no stage cast, neither the hit nor the miss event fires.
    /// </summary>
    private void ReportOutcome(bool aborted)
    {
        if (_records.Count == 0)
        {
            return;
        }

        if (HasHit(aborted))
        {
            TriggerOnHitEvent();
        }
        else
        {
            TriggerOnMissEvent();
        }
    }

    /// <summary>
    /// Scores only stages that cast in this run. Take three stages where the second was skipped by
    /// its condition and the other two hit: AllStagesHit gives true unless the chain aborted, and
    /// AnyStageHits ignores aborting.
    /// </summary>
    private bool HasHit(bool aborted)
    {
        switch (_hitPolicy)
        {
            case CompositeHitPolicy.AnyStageHits:
                return _records.Values.Any(record => record.Hit);
            case CompositeHitPolicy.AllStagesHit:
                return !aborted && _records.Values.All(record => record.Hit);
            case CompositeHitPolicy.PrimaryStageOnly:
                // Gives false when the index is out of range or that stage did not cast.
                var primary = GetStage(_primaryStageIndex);
                return primary != null && _records.TryGetValue(primary, out var primaryRecord) &&
                       primaryRecord.Hit;
            default:
                throw new ArgumentOutOfRangeException(nameof(_hitPolicy), _hitPolicy, null);
        }
    }

    private void RegisterStageHit(AbilityStage stage)
    {
        if (_records.TryGetValue(stage, out var record))
        {
            record.Hit = true;
        }
    }

    private void RegisterStageActorHit(AbilityStage stage, Actor actor)
    {
        // Null or destroyed actors are not recorded.
        if (actor && _records.TryGetValue(stage, out var record))
        {
            record.ActorsHit.Add(new StageActorHit(actor));
        }
    }

    /// <summary>
    /// Looks up the record by ability, so when two stages share an ability the first one in the
    /// list supplies it. Completed and Interrupted both fail while the stage is unfinished, since
    /// Outcome is still null.
    /// </summary>
    private bool IsConditionMet(StageCondition condition)
    {
        if (!TryGetRecord(condition.Stage, out var record))
        {
            // A stage that was skipped or that never ran counts against the
            // condition instead of quietly letting the rest of the chain run.
            return false;
        }

        switch (condition.Required)
        {
            case StageResult.Hit:
                return record.HasHit(condition.ActorTypes);
            case StageResult.Missed:
                return !record.HasHit(condition.ActorTypes);
            case StageResult.Completed:
                return record.Outcome == CastOutcome.Completed;
            case StageResult.Interrupted:
                return record.Outcome == CastOutcome.Interrupted;
            default:
                throw new ArgumentOutOfRangeException(nameof(condition.Required),
                    condition.Required, null);
        }
    }

    /// <summary>
    /// OriginalCast reuses the chain's cast. CasterCurrentPosition passes the caster's current
    /// position for both positions and keeps the original target actor. StageHitTarget aims at an
    /// earlier stage's last hit and can fail.
    /// </summary>
    private bool TryBuildStageCastData(AbilityStage stage, out CastData castData)
    {
        switch (stage.CastOrigin)
        {
            case StageCastOrigin.OriginalCast:
                castData = _originalCast;
                return true;
            case StageCastOrigin.CasterCurrentPosition:
                castData = new CastData(Owner.transform.position, Owner.transform.position,
                    _originalCast.TargetActor);
                return true;
            case StageCastOrigin.StageHitTarget:
                return TryBuildStageHitTargetCastData(stage, out castData);
            default:
                throw new ArgumentOutOfRangeException(nameof(stage.CastOrigin),
                    stage.CastOrigin, null);
        }
    }

    /// <summary>
    /// Fails when the source stage did not cast or hit nothing matching TargetActorTypes.
    /// </summary>
    private bool TryBuildStageHitTargetCastData(AbilityStage stage, out CastData castData)
    {
        castData = default;

        if (!TryGetRecord(stage.TargetSource, out var sourceRecord) ||
            !sourceRecord.TryGetLastHit(stage.TargetActorTypes, out var lastHit))
        {
            return false;
        }

        // The transform is checked, not the reference: an actor that has been
        // freed compares equal to null but was still stored alive, and the
        // recorded position is what it was when the stage reported the hit.
        var targetActor = lastHit.Actor ? lastHit.Actor : null;
        var targetPosition = targetActor ? targetActor.transform.position : lastHit.Position;

        var casterPosition = Owner.transform.position;
        var toTarget = targetPosition - casterPosition;
        // Aim is flattened to the ground plane. A target straight above, below or on the caster
        // leaves a zero vector with no direction, so the caster's forward is used.
        toTarget.y = 0;
        var aim = toTarget.sqrMagnitude > 0f
            ? toTarget.normalized
            : Owner.transform.forward;

        // A positive TargetOffset lands past the target along the aim, and a negative one short of
        // it. For example, a caster at the origin with a target at (3, 5, 4) and offset 1 gives
        // aim (0.6, 0, 0.8) and destination (3.6, 5, 4.8).
        var destination = targetPosition + aim * stage.TargetOffset;
        castData = new CastData(casterPosition, destination, targetActor);

        return true;
    }

    /// <summary>
    /// A null or destroyed ability yields no record.
    /// </summary>
    private bool TryGetRecord(BaseAbility ability, out StageRecord record)
    {
        record = null;
        var stage = ability
            ? _stages.Find(candidate => candidate.Ability == ability)
            : null;
        return stage != null && _records.TryGetValue(stage, out record);
    }

    /// <summary>
    /// Runs once in Start and only logs. At run time, a reference to a later stage or to the stage
    /// itself finds no record, so its condition fails or its StageHitTarget stage is skipped.
    /// </summary>
    private void ValidateStageReferences(int stageIndex, AbilityStage stage)
    {
        foreach (var condition in stage.Conditions)
        {
            ValidateEarlierStage(stageIndex, condition.Stage, "condition");
        }

        if (stage.CastOrigin == StageCastOrigin.StageHitTarget)
        {
            ValidateEarlierStage(stageIndex, stage.TargetSource, "target source");
        }
    }

    private void ValidateEarlierStage(int stageIndex, BaseAbility reference, string role)
    {
        var index = reference
            ? _stages.FindIndex(candidate => candidate.Ability == reference)
            : -1;

        // For stage 1, naming stage 0 passes, while naming stage 1 or 3 is rejected; an unassigned
        // reference gives -1.
        if (index < 0 || index >= stageIndex)
        {
            Debug.LogError(
                $">>>CompositeAbility: {name} stage {stageIndex} has a {role} " +
                "that is not an earlier stage of this composite.");
        }
    }

    /// <summary>
    /// Adds or removes each listed state, so a call with true and one with false cancel out. With
    /// _lockFlashWhileRunning set, CanFlash is false while locked and true on release.
    /// </summary>
    private void SetLockouts(bool locked)
    {
        foreach (var state in _lockedStatesWhileRunning)
        {
            if (locked)
                Owner.StatesLockout.AddLockedState(state);
            else
                Owner.StatesLockout.RemoveLockedState(state);
        }

        foreach (var movementState in _lockedMovementStatesWhileRunning)
        {
            if (locked)
                Owner.StatesLockout.AddLockedMovementState(movementState);
            else
                Owner.StatesLockout.RemoveLockedMovementState(movementState);
        }

        if (_lockFlashWhileRunning)
        {
            Owner.StatesLockout.CanFlash = !locked;
        }
    }

    private AbilityStage GetStage(int index)
    {
        return index < 0 || index >= _stages.Count ? null : _stages[index];
    }

    protected override AbilityRangeHandler CreateRangeHandler()
    {
        return new CompositeAbilityRangeHandler();
    }
}

/// <summary>
/// Range comes from the primary stage. Travel distance is its cast range, and hit radius is its hit
/// range minus its cast range, so 6 and 7.5 give 1.5. Without a primary stage, both are 0.
/// </summary>
public class CompositeAbilityRangeHandler : AbilityRangeHandler
{
    private AbilityRangeHandler PrimaryHandler =>
        (_casteable as CompositeAbility)?.PrimaryStageAbility?.RangeHandler;

    protected override float GetTravelDistance()
    {
        return PrimaryHandler?.GetRangeToCast() ?? 0;
    }

    protected override float GetHitRadius()
    {
        var handler = PrimaryHandler;
        return handler == null ? 0 : handler.GetRangeToHit() - handler.GetRangeToCast();
    }
}
