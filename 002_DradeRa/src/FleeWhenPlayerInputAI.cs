/*
 * Makes an enemy idle until outside code fires onIdleToEvadeConditionEvent. It then walks to a
 * target point and reports its arrival through OnEnemyDestinationReached. InitializeAI stores the
 * target and the arrival threshold, and Start builds the states, so the public trigger field is
 * null until Start has run.
 */
using UnityEngine;

public class FleeWhenPlayerInputAI : SimpleFiniteStateMachine
{
    private ChampionController _playerController;
    private Transform _targetPos;
    private Transform _tower;
    private float _range;
    private float _distanceThresholdToDestination;
    public Delegates.VoidVoidDelegate OnEnemyDestinationReached;
    public Condition_EventTrigger onIdleToEvadeConditionEvent;

    public void InitializeAI(Transform target,float distanceThresholdToDestination)
    {
        _targetPos = target;
        _playerController = MobaTrainingParent.GetChampionPlayer();
        _controller = GetComponent<ChampionController>();
        _distanceThresholdToDestination = distanceThresholdToDestination;
    }

    // The spawner initialises the AI on the frame it makes the actor; the actor's states exist once its Start has run.
    private void Start() => InitStates();

    protected override void InitStates()
    {
        //Global transitions
        Condition_EventTrigger conditionEvent = new Condition_EventTrigger();

        // One trigger serves both deaths, so either one sends the enemy back to idle.
        Controller.OnActorDead += conditionEvent.Trigger;
        _playerController.OnActorDead += conditionEvent.Trigger;

        globalTransitions.Add(new Transition("ToIdle", "Idle", conditionEvent));

        IdleState idleState = new IdleState(this);

        onIdleToEvadeConditionEvent = new Condition_EventTrigger();

        idleState.transitions.Add(new Transition("IdleToAttack", "Evading", onIdleToEvadeConditionEvent));
        states.Add(idleState);

        // The destination is copied as a Vector3 now; the arrival check below follows the live
        // transform.
        WalkToTargetPositionState escapePoint = new WalkToTargetPositionState(this, _targetPos.position);

        Condition_AtDistance conditionCloseToEvadePositionEscapePoint = new Condition_AtDistance(_distanceThresholdToDestination, _targetPos, Controller.transform);

        escapePoint.transitions.Add(new Transition("EvadingToIdle", "Idle", conditionCloseToEvadePositionEscapePoint, 0f, CONDITION_OPERATOR.OR));
        states.Add(escapePoint);

        // Arrival both ends the walk and raises OnEnemyDestinationReached for its listeners.
        conditionCloseToEvadePositionEscapePoint.OnConditionTriggered += () =>
        {
            OnEnemyDestinationReached?.Invoke();
        };
        
        ChangeState(idleState.StateName);
    }
}
