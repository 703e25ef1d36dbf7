/*
 * Movement state that sends the owner to a destination through its pathfinder and turns off
 * automatic attacks on entry. It stops movement once the pathfinder reports arrival or cannot
 * route to the destination. UpdateDestination lets a caller retarget the walk without leaving the
 * state.
 */
using UnityEngine;

public class StateWalking : AMovementState, IMovingState {

    private readonly Vector3 _destination;

    public override ActorMovementStates State => ActorMovementStates.Walking;

    private readonly ActorPathfinder _pathfinder;
    private readonly ActorMovementHandler _actorMovementHandler;

    public StateWalking(Actor owner, Vector3 destination) : base(owner, new () { ActorMovementStates.MAX }) {
        _destination = destination;
        _pathfinder = _owner.Pathfinder;
        _actorMovementHandler = new ActorMovementHandler(_owner, _pathfinder);
        // Only logs when the pathfinder is missing; construction still completes.
        if (!_pathfinder) {
            Debug.LogError($">>>MovingState: Actor: {owner.name} can't walk because it doesn't have a pathfinder.");
        }
    }

    public override void OnEnterState() {
        _owner.AutomaticAttackHandler.SetAutomaticAttack(false);
        
        // GoTo's result decides the outcome: on success the walking animation starts, otherwise
        // movement is stopped at once.
        if (_pathfinder.GoTo(_destination))
            _owner.AnimatorController?.OnMovementStateChanged(ActorMovementStates.Walking);
        else 
            NextState();
    }

    public override void UpdateState() {
        // Arrival is checked before the frame's movement update runs.
        CheckArrival();
        _actorMovementHandler.UpdateMovement();
    }

    public override void OnExitState() {}

    private void NextState() {
        _owner.ToStopMovement();
    }

    public void UpdateDestination(Vector3 destination) {
        if (!_pathfinder.GoTo(destination))
            NextState();
    }
    
    private void CheckArrival() {
        if (_pathfinder.ArrivedAtDestination())
            NextState();
    }
}
