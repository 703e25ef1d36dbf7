/// <summary>
/// State that handles minion/NPC roaming behavior within a zone.
/// 
/// Minions continuously move between random spawn points in the assigned zone.
/// Picks no new destination while the spawner is paused.
/// </summary>
public class RoamingState : SimpleState
{
    /// <summary>
    /// Movement speed for this minion. Roaming is skipped when it is zero.
    /// </summary>
    protected float _movementSpeed;

    /// <summary>
    /// Reference to positions available for roaming.
    /// May implement IRoamPause to support pausing/resuming.
    /// </summary>
    protected ISpawnPositions _spawnerPositions;

    /// <summary>
    /// Creates a new RoamingState.
    ///
    /// <param name="finiteStateMachine">State machine managing this state.</param>
    /// <param name="spawnPos">Spawner providing roaming positions.</param>
    /// <param name="movementSpeed">Movement speed; zero disables roaming.</param>
    /// <param name="newStateName">Custom state name (default: "Roaming").</param>
    /// </summary>
    public RoamingState(SimpleFiniteStateMachine finiteStateMachine, ISpawnPositions spawnPos, float movementSpeed, string newStateName = "Roaming") : base(newStateName)
    {
        this.finiteStateMachine = finiteStateMachine;
        _movementSpeed = movementSpeed;
        _spawnerPositions = spawnPos;
    }

    /// <summary>
    /// Called when entering roaming state. Stops any existing pathfinding.
    /// </summary>
    #region Implementation of IState

    public override void OnEnter()
    {
        // Clearing the current destination makes the first update pick a new random roaming point.
        finiteStateMachine.Controller.Pathfinder.Stop();
    }

    /// <summary>
    /// Called every frame while roaming.
    ///
    /// Updates movement: picks new random destination when current is reached.
    /// Does nothing while the spawner implements IRoamPause and is paused.
    /// </summary>
    public override void OnUpdate()
    {
        UpdateMovement();
    }

    private void UpdateMovement()
    {
        // Exact comparison with zero; any nonzero speed, even a negative one, enables roaming.
        if (_movementSpeed == 0)
        {
            return;
        }

        // A new point is chosen only once the previous destination is done, so roaming never
        // interrupts a walk in progress.
        if (!finiteStateMachine.Controller.Pathfinder.HasDestination())
        {
            // Spawners that do not implement IRoamPause are never treated as paused.
            if (_spawnerPositions is IRoamPause pauseSpawner && pauseSpawner.IsPaused())
            {
                return;
            }
            finiteStateMachine.Controller.ToWalk(_spawnerPositions.GetRandomPosition());
        }
    }

    #endregion
}
