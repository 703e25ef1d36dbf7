/// <summary>
/// State that forces movement to a random position and disables attacking.
/// 
/// Moves to a random position instead of targeting specific actors.
/// </summary>
public class WalkToRandomPosition : SimpleState
{
    /// <summary>
    /// Optional event invoked whenever a new destination is set.
    /// </summary>
    public Delegates.VoidVector3Delegate OnSetNewDestination;

    /// <summary>
    /// Source of random positions to choose from.
    /// </summary>
    private ISpawnPositions _positionGetter;

    /// <summary>
    /// Current destination being pursued.
    /// </summary>
    public UnityEngine.Vector3 destinationPoint;

    /// <summary>
    /// Creates a new WalkToRandomPosition state.
    ///
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// <param name="positionGetter">Source of random positions (typically a spawner or zone).</param>
    /// </summary>
    public WalkToRandomPosition(SimpleFiniteStateMachine finiteStateMachine, ISpawnPositions positionGetter) : base("Retreating")
    {
        this.finiteStateMachine = finiteStateMachine;
        _positionGetter = positionGetter;
    }

    /// <summary>
    /// Called when entering this state. Picks random position and starts walking.
    /// </summary>
    public override void OnEnter()
    {
        ((ChampionController)finiteStateMachine.Controller).DisableAttacking();

        // A single destination is picked on entry; reaching it does not pick another.
        destinationPoint = _positionGetter.GetRandomPosition();

        finiteStateMachine.Controller.ToWalk(destinationPoint);

        // The event fires after the walk command, with the point just chosen.
        OnSetNewDestination?.Invoke(destinationPoint);
    }
}
