/*
 * Movement state that walks the owner toward a fixed point through its pathfinder. Once the owner
 * is within the given distance, it stops movement and hands over to the state supplied at
 * construction. The distance is squared once in the constructor, so each frame's range check
 * compares squared magnitudes without a square root.
 */
using UnityEngine;

public class StateChasingLocation : AMovementState {
    private readonly AState _stateAfterReaching;
    private readonly float _reachingDistanceSqrd;
    private readonly Vector3 _targetPosition;

    public override ActorMovementStates State => ActorMovementStates.Chasing;

    private readonly ActorPathfinder _pathfinder;
    private readonly ActorMovementHandler _actorMovementHandler;
    
    public StateChasingLocation(Actor owner, Vector3 targetPosition, AState stateAfterReaching, float distance)
        : base(owner, statesTo: new() { ActorMovementStates.MAX }) {
        _targetPosition = targetPosition;
        _stateAfterReaching = stateAfterReaching;
        // Squared here so IsInRange can compare against sqrMagnitude; for example, a distance of 2
        // is stored as 4.
        _reachingDistanceSqrd = distance * distance;
        _pathfinder = _owner.Pathfinder;
        _actorMovementHandler = new ActorMovementHandler(_owner, _pathfinder);
    }

    public override void OnEnterState()
    {
        _owner.AnimatorController?.OnMovementStateChanged(ActorMovementStates.Walking);
        _pathfinder.GoTo(_targetPosition);
    }

    public override void UpdateState()
    {
        // Range is checked before any movement step, so a target that is already in range on the
        // first update switches state at once.
        if (IsInRange())
        {
            _owner.ToStopMovement();
            _owner.SetState(_stateAfterReaching);
            return;
        }
        
        _actorMovementHandler.UpdateMovement();
    }

    private bool IsInRange() => (_owner.transform.position - _targetPosition).sqrMagnitude <= _reachingDistanceSqrd;
    
}
