/*
 * Walks an actor toward another actor until it is within a minimum distance, then sets the given
 * main state on the owner, such as an attack or cast that was waiting for range. The path is
 * refreshed every REPATH_FREQUENCY seconds rather than every frame, and a missing or dead target
 * stops the owner's movement.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateChasing : AMovementState
{
    public override ActorMovementStates State => ActorMovementStates.Chasing;

    private readonly AState _stateAfterReaching; 
    private readonly float _reachingDistanceSqrd;

    private readonly ActorPathfinder _pathfinder;
    private readonly ActorMovementHandler _actorMovementHandler;
    private readonly Actor _targetToChase;

    private const float REPATH_FREQUENCY = 0.25f;

    private float _lastRepathTime;

    public StateChasing(Actor owner, Actor target, AState stateAfterReaching, float minDistance) : base(owner,
        new List<ActorMovementStates>() { ActorMovementStates.MAX })
    {
        _targetToChase = target;
        _stateAfterReaching = stateAfterReaching;
        // Stored squared: a minimum distance of 3 is compared with a squared distance of 9.
        _reachingDistanceSqrd = minDistance * minDistance;
        _pathfinder = _owner.Pathfinder;
        _actorMovementHandler = new ActorMovementHandler(_owner, _pathfinder);
    }

    public override void OnEnterState()
    {
        _owner.AnimatorController?.OnMovementStateChanged(ActorMovementStates.Walking);
        _pathfinder.GoTo(_targetToChase.transform.position);
    }

    public override void UpdateState()
    {
        if (_targetToChase == null || _targetToChase.GetState() == ActorStates.Dead)
        {
            _owner.ToStopMovement(false);
            return;
        }

        if (IsInRange())
        {
            // Sending the pathfinder to the owner's own position halts it before the next state
            // takes over.
            _pathfinder.GoTo(_owner.transform.position);
            _owner.SetState(_stateAfterReaching);
            return;
        }

        FindPath();
        
        _actorMovementHandler.UpdateMovement();
    }

    private bool IsInRange()
    {
        return (_owner.transform.position - _targetToChase.transform.position).sqrMagnitude <= _reachingDistanceSqrd;
    }

    private void FindPath()
    {
        // Accumulates frame time; the first repath comes 0.25 s after entry, because OnEnterState
        // has already set a path.
        _lastRepathTime += Time.deltaTime;

        if (_lastRepathTime >= REPATH_FREQUENCY)
        {
            _pathfinder.GoTo(_targetToChase.transform.position);
            _lastRepathTime = 0f;
        }
    }
}
