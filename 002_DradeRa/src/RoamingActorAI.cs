/*
 * Moves an actor between roam positions and, when its lifespan is positive, drains its health over
 * time. SetParamaters picks the position source, sets the speed and adds the health modifier. It
 * routes death to the spawner's kill handler and self-destroy to its suicide handler, then builds
 * the single roaming state.
 */
using UnityEngine;

public class RoamingActorAI : SimpleFiniteStateMachine
{
    private int _movementSpeed;
    private SpawnerBase _spawner;
    private ISpawnPositions _roamPositions;
    private float _currentLifeTime;
    private Vector3 destination;

    private void Awake()
    {
        _controller = GetComponent<Actor>();
        if (!_controller)
        {
            Debug.LogError(">>>RoamingMinionAI: Couldn't find SimpleMinionController component");
        }
    }

    protected override void InitStates()
    {
        RoamingState roaming = new RoamingState(this, _roamPositions, _movementSpeed, "Roaming");
        states.Add(roaming);

        ChangeState(roaming.StateName);
    }

    public void SetParamaters(int movementSpeed, float lifeSpan, SpawnerBase spawnerManager, ISpawnPositions roamPositionModifier = null)
    {
        _spawner = spawnerManager;
        // An explicit modifier wins, then the spawner's positions; with neither, roaming gets null
        // and a warning is logged.
        _roamPositions = roamPositionModifier != null ? roamPositionModifier : 
            spawnerManager != null ? spawnerManager.positions : null;

        if (_roamPositions == null)
        {
            Debug.LogWarning(">>>RoamingMinionAI: Couldn't find ISpawnPositions");
        }

        _movementSpeed = movementSpeed;
        _controller.SetBaseMovementSpeed(_movementSpeed);

        if (lifeSpan > 0.0f)
        {
            // Max health divided by lifespan: 100 health and a lifespan of 20 give a rate of 5.
            float lifeSpanAverage = _controller.GetMaxHealth() / lifeSpan;

            _controller.gameObject.AddComponent<HealthOverTimeModifier>().SetParameters(lifeSpanAverage, false, 0.0f);
        }

        _controller.OnActorDead += NotifyActorKilledByPlayer;
        _controller.OnSelfDestroy += NotifyActorAutoDestroyed;

        // Called last, since the roaming state reads the positions and speed set above.
        InitStates();
    }

    private void NotifyActorKilledByPlayer()
    {
        if (_spawner != null)
        {
            _spawner.OnEntityKilledByPlayer(gameObject);
        }
    }

    private void NotifyActorAutoDestroyed()
    {
        if (_spawner != null)
        {
            _spawner.OnEntitySuicided(gameObject);
        }
    }

}
