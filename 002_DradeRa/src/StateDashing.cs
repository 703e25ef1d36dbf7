/*
 * Moves the owner in a straight line toward a destination at a fixed speed, bypassing path
 * following. It reports start, progress, finish or interruption through the supplied callbacks.
 * DashData carries the speed, destination, callbacks and an animation multiplier. The state
 * captures direction and total distance on entry, then adds the distance travelled each frame
 * until it reaches that total.
 */
using UnityEngine;

public struct DashData {
    public float dashSpeed;
    public Vector3 destination;
    public IDashCallbacks dashCallbacks;
    public float dashAnimationSpeedMultiplier;

    public DashData(float dashSpeed, Vector3 destination, IDashCallbacks dashCallbacks, float dashAnimationMultipl = 1) {
        this.dashSpeed = dashSpeed;
        this.destination = destination;
        this.dashCallbacks = dashCallbacks;
        this.dashAnimationSpeedMultiplier = dashAnimationMultipl;
    }
}

public class StateDashing : AMovementState, IMovingState {
    private readonly ActorMovementHandler _actorMovementHandler;

    private const float AGENT_STOPPING_DISTANCE = 0.05f;
    
    private Vector3 _direction;
    private DashData _dashData;
    private float _distanceMoved;
    private float _distanceToMove;
    private bool _dashEnded = false;

    public override ActorMovementStates State => ActorMovementStates.Dashing;

    public StateDashing(Actor owner, DashData dashData) : base(owner, new ()) {
        _dashData = dashData;
        _actorMovementHandler = new ActorMovementHandler(_owner, _owner.Pathfinder);
    }

    public override void OnEnterState() {
        // Direction and total distance are fixed at entry; later changes to the owner's position
        // do not alter them.
        _direction = (_dashData.destination - _owner.transform.position).normalized;
        _distanceToMove = Vector3.Distance(_owner.transform.position, _dashData.destination);
        _distanceMoved = 0;
        _dashEnded = false;
        
        _owner.Pathfinder.DeactivatePathfinder();
        _dashData.dashCallbacks.OnDashStarted();
        _owner.AnimatorController.OnMovementStateChanged(ActorMovementStates.Dashing);
    }

    public override void UpdateState() {
        _distanceMoved += Time.deltaTime * _dashData.dashSpeed;
        _owner.Pathfinder.transform.position += _direction * (Time.deltaTime * _dashData.dashSpeed); // let the agent go there normally and catch up to us, because updating the agent position while it's enabled messes everything up
        _actorMovementHandler.UpdateMovementWithSetSpeed(_dashData.dashSpeed);
        // Progress is distance travelled over the total, clamped to 0..1, and a zero-length dash
        // reports 1 immediately. For example, with speed 10, 0.1 s frames and a distance of 4,
        // progress is 3/4 = 0.75 after three frames.
        _dashData.dashCallbacks.OnDashProgressed(_distanceToMove > 0 ? Mathf.Clamp01(_distanceMoved / _distanceToMove) : 1);
        
        // _dashEnded is set so that OnExitState, whenever it runs, does not also report an
        // interruption after a completed dash.
        if (_distanceMoved >= _distanceToMove) {
            _dashEnded = true;
            _dashData.dashCallbacks.OnDashFinished();
            _owner.Pathfinder.Reset();
            (_owner as ChampionController).AttemptPathResuming();
        }
    }

    public override void OnExitState() {
        // Any exit before the travelled distance reached the total counts as an interruption.
        if (!_dashEnded) {
            _dashData.dashCallbacks.OnDashInterrupted();
        }
    }

    public void UpdateDestination(Vector3 destination) {
    }
}
