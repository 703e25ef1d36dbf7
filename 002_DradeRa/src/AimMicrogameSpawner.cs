/*
 * Spawns roaming dummy targets at random points in a ring around the spawner. One of the two
 * SetProperties overloads must run before spawning. Both call SetPropertiesBase, which raises the
 * ring's inner radius and keeps the RandomPositionCircularArea as the position source, and each
 * then sets the lifetime, the spawn rate and a speed strategy. SpawnEntity places each dummy,
 * faces it toward the spawner, gives it a RoamingActorAI, tracks it in _entities and raises
 * OnSpawnEntity.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class AimMicrogameSpawner : SpawnerBase
{
    public GameObject simpleDummyPrefab;
    [SerializeField] private ActorScriptableObject _defaultMinionActor;

    /// <summary>
    /// Speed strategy chosen by the SetProperties overload that ran; SpawnEntity asks it for one
    /// speed per dummy.
    /// </summary>
    private ISkillShooterSpawnerType _spawnerType;
    private PointSearchType _searchType;
    private int _enemyGoldValue;

    public void SetDefaultMinionActor(ActorScriptableObject actor)
    {
        _defaultMinionActor = actor;
    }
    private void SetPropertiesBase(PointSearchType searchType, float spawnRangeReductionPercentage = 0)
    {
        _propertiesSet = true;

        RandomPositionCircularArea positionsGenerator = GetComponent<RandomPositionCircularArea>();

        RangeValues radiusRange = positionsGenerator.GetRadiusRange();
        // Only the inner radius grows. With a magnitude of 8 and a percentage of 0.5, the
        // reduction is 4, so Min rises by 4. The percentage is clamped, so 1.5 acts as 0.9 and a
        // negative value acts as 0.
        float rangeReduction = radiusRange.RangeMagnitude * Mathf.Clamp(spawnRangeReductionPercentage, 0, 0.9f);
        radiusRange = new RangeValues(radiusRange.Min + rangeReduction, radiusRange.Max);

        // Centres the area on the spawner's position at this moment, so the spawner must be placed
        // before SetProperties is called.
        positionsGenerator.SetProperties(transform.position, radiusRange);

        positions = positionsGenerator;

        _searchType = searchType;
    }

    public void SetProperties(float spawnFrequency, RangeValues dummySpeedRange, float minionsLifeSpan, PointSearchType searchType, float spawnRangeReductionPercentage = 0)
    {
        SetPropertiesBase(searchType, spawnRangeReductionPercentage);

        _entityLifeTime = new FloatLogaritmic(minionsLifeSpan);
        _spawnsPerSecond = new FloatLogaritmic(spawnFrequency);
        _spawnerType = new AimMicrogameSpawnerDefault(dummySpeedRange);
    }

    public void SetProperties(RoamTargetSpawnProgressionDefinition definition, PointSearchType searchType, float spawnRangeReductionPercentage = 0)
    {
        SetPropertiesBase(searchType, spawnRangeReductionPercentage);

        _entityLifeTime = definition.targetsLifeSpan;
        _spawnsPerSecond = definition.targetsPerSecond;
        _spawnerType = new AimMicrogameSpawnerProgressive(definition.targetsSpeedMin, definition.targetsSpeedMax);
    }

    public override void SpawnEntity()
    {
        GameObject entityPrefab = simpleDummyPrefab;

        Vector3 randomPos = positions.GetRandomPosition();
        Actor entity = Instantiate(entityPrefab, randomPos, Quaternion.identity).GetComponent<Actor>();

        entity.transform.LookAt(transform.position);

        // _defaultMinionActor must be assigned, in the inspector or through SetDefaultMinionActor,
        // because it is dereferenced on every spawn.
        entity.SetActor(_defaultMinionActor.Clone().GetActorSO());
        // Names use the running count before it is incremented, so the first dummy is
        // RoamingDummy_0.
        entity.InitActor($"{"RoamingDummy"}_{_totalEntitiesSpawned}", true);

        entity.SetGoldValue(_enemyGoldValue);

        RoamingActorAI dummyAI = entity.gameObject.AddComponent<RoamingActorAI>();

        // Any search type other than NAVMESH or PHYSICS leaves this null, and that null is passed
        // to the AI.
        ISpawnPositions pointGenerator = null;
        switch (_searchType)
        {
            case PointSearchType.NAVMESH:
                pointGenerator = dummyAI.gameObject.AddComponent<FurthestNavMeshPoint>();
                break;
            case PointSearchType.PHYSICS:
                pointGenerator = dummyAI.gameObject.AddComponent<FurthestPhysicsPoint>();
                break;
            default:
                break;
        }

        // Speed and lifetime are read fresh for each dummy, so progressive values take effect on
        // later spawns.
        dummyAI.SetParamaters(_spawnerType.GetDummySpeed(), _entityLifeTime.GetValue(), this, pointGenerator);

        _entities.Add(entity.gameObject);
        _totalEntitiesSpawned++;

        OnSpawnEntity?.Invoke(entity);
    }

    private void NotifyMinionKilledByPlayer()
    {
        OnEntityKilledByPlayer(gameObject);
    }
    private void NotifyMinionAutoDestroyed()
    {
        OnEntitySuicided(gameObject);
    }

    /// <summary>
    /// Affects only dummies spawned after the call; earlier dummies keep their gold value.
    /// </summary>
    public void SetEnemyGoldValue(int newGoldValue)
    {
        _enemyGoldValue = newGoldValue;
    }
}
