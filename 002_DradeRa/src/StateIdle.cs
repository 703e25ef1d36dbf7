/*
 * Idle movement state that halts the pathfinder on entry and afterwards only keeps the owner's
 * rotation updating each frame.
 */
using UnityEngine;

public class StateIdle : AMovementState {

    public override ActorMovementStates State => ActorMovementStates.Idle;
    
    private readonly ActorPathfinder _pathfinder;
    private readonly ActorMovementHandler _actorMovementHandler;
    private bool _shouldResetPath;
    
    public StateIdle(Actor owner, bool shouldResetPath = true) : base(owner, statesTo: new() { ActorMovementStates.MAX }) {
        _shouldResetPath = shouldResetPath;
        _pathfinder = _owner.Pathfinder;
        _actorMovementHandler = new ActorMovementHandler(_owner, _pathfinder);
    }

    public override void OnEnterState() {
        // When shouldResetPath is false, the pathfinder is paused rather than stopped. The
        // constructor defaults the flag to true, so Stop is the usual branch.
        if (!_shouldResetPath) {
            _pathfinder.Pause();
        } else {
            _pathfinder.Stop();
        }

        _owner.AnimatorController?.OnMovementStateChanged(ActorMovementStates.Idle);
    }

    public override void UpdateState() {
        _actorMovementHandler.UpdateRotation();
    }
}
