/*
 * Runs an enemy that alternates between attacking the player champion and retreating to an evade
 * point. InitializeAI copies the timing ranges and transforms from ChaseEvadeAIData, finds the
 * player and the controller, then builds the states. The enemy idles until a training wave starts.
 * It then attacks until it nears the chase limit, a timer runs out or the player takes a hit.
 * After that it walks back until a timer ends, it arrives or it takes a hit itself. The death of
 * either side sends any state back to idle through a global transition.
 */
using UnityEngine;

public class ChaseEvadeAI : SimpleFiniteStateMachine
{
    private RangeValues _timeChasing;
    private RangeValues _timeEvading;
    private Transform _evadeTarget;
    private Transform _maxChasePos;

    protected ChampionController _playerController;

    /// <summary>
    /// The data's _evadePos and _maxChasePos must be set before this call, because InitStates reads
    /// both and the struct constructor leaves them null.
    /// </summary>
    public void InitializeAI(ChaseEvadeAIData data)
    {
        _timeChasing = data._timeChasing;
        _timeEvading = data._timeEvading;
        _evadeTarget = data._evadePos;
        _maxChasePos = data._maxChasePos;
        _playerController = MobaTrainingParent.GetChampionPlayer();
        _controller = GetComponent<ChampionController>();
        InitStates();
    }

    protected override void InitStates()
    {
        //Global transitions
        Condition_EventTrigger onPlayerDead = new Condition_EventTrigger();
        _playerController.OnActorDead += onPlayerDead.Trigger;

        Condition_EventTrigger onSelfDead = new Condition_EventTrigger();
        Controller.OnActorDead += onSelfDead.Trigger;

        System.Collections.Generic.List<Condition> globalEvents = new System.Collections.Generic.List<Condition>()
        {
            onPlayerDead,
            onSelfDead
        };
        // OR: either death alone is enough to go idle.
        globalTransitions.Add(new Transition("ToIdle", "Idle", globalEvents, 0f, CONDITION_OPERATOR.OR));


        IdleState idleState = new IdleState(this);
        Condition_EventTrigger onTrainingFase = new Condition_EventTrigger();
        TrainingParent.OnWaveStart += onTrainingFase.Trigger;

        idleState.transitions.Add(new Transition("IdleToChase", "AutoAttack", onTrainingFase));
        states.Add(idleState);
        AttackTargetState chasingState = new AttackTargetState(this, _playerController);

        // Uses the enemy's gameplay attack range, so coming within attack range of _maxChasePos
        // stops the chase.
        Condition_AtDistance conditionCloseToEvadePos = new Condition_AtDistance
            (Controller.GetGameplayAttackRange(), Controller.transform, _maxChasePos);
        Condition_Timer conditionTimer = new Condition_Timer(_timeChasing);
        Condition_EventTrigger onPlayerTookHit = new Condition_EventTrigger();
        // The lambda drops the attacker argument so the damage event can fire a parameterless
        // trigger; any damage to the player ends the chase.
        _playerController.OnActorTookDamage += (Actor attacker) => onPlayerTookHit.Trigger();

        System.Collections.Generic.List<Condition> conditions = new System.Collections.Generic.List<Condition>()
        { conditionCloseToEvadePos, conditionTimer , onPlayerTookHit};
        chasingState.transitions.Add(new Transition("ChasingToEvading", "Evading", conditions, 0f, CONDITION_OPERATOR.OR));
        states.Add(chasingState);

        // The evade point is copied here as a Vector3, so the walk keeps this destination even if
        // the transform moves later, while the arrival check below follows the live transform.
        WalkToTargetPositionState escapePoint = new WalkToTargetPositionState(this, _evadeTarget.position);
        // Within 0.2 of the evade point counts as arrived.
        Condition_AtDistance conditionCloseToEvadePositionEscapePoint = new Condition_AtDistance(0.2f, Controller.transform, _evadeTarget);
        Condition_Timer conditionTimerEscape = new Condition_Timer(_timeEvading);
        Condition_EventTrigger onTookHit = new Condition_EventTrigger();
        // Damage to the enemy itself cuts the retreat short and sends it back to attacking.
        Controller.OnActorTookDamage += (Actor attacker) => onTookHit.Trigger();

        System.Collections.Generic.List<Condition> escapeConditions = new System.Collections.Generic.List<Condition>()
        { conditionTimerEscape, conditionCloseToEvadePositionEscapePoint, onTookHit};

        escapePoint.transitions.Add(new Transition("EvadingToChasing", "AutoAttack", escapeConditions, 0f, CONDITION_OPERATOR.OR));
        states.Add(escapePoint);


        ChangeState(idleState.StateName);
    }
}

public struct ChaseEvadeAIData
{
    public RangeValues _timeChasing;
    public RangeValues _timeEvading;
    public Transform _evadePos;
    public Transform _maxChasePos;

    /// <summary>
    /// Leaves both transforms null; assign _evadePos and _maxChasePos before handing the struct to
    /// InitializeAI.
    /// </summary>
    public ChaseEvadeAIData(RangeValues timeChasing, RangeValues timeEvading)
    {
        _timeChasing = timeChasing;
        _timeEvading = timeEvading;
        _evadePos = null;
        _maxChasePos = null;
    }
}
