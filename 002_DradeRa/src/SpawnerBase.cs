/*
 * Paces calls to the derived SpawnEntity from its own Update, spacing them by the reciprocal of
 * _spawnsPerSecond and capping them by _maxEntitiesAlive. The component stays disabled until
 * StartSpawner, which requires _propertiesSet, sets the end and first-spawn times and enables it;
 * reaching the end time pauses it. Entities report back through OnEntityKilledByPlayer or
 * OnEntitySuicided, which bump a tally, raise the matching event and drop the entity from the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SpawnerBase : MonoBehaviour
{
     protected enum TrainingType
    {
        TRAINING,
        SURVIVAL
    }

    protected TrainingType _trainingType;
    public Delegates.VoidActorDelegate OnSpawnEntity;
    public Delegates.VoidVoidDelegate OnEntityKilledEvent;
    public Delegates.VoidVoidDelegate OnEntitySuicidedEvent;

    [HideInInspector]
    public ISpawnPositions positions;

    /// <summary>
    /// Stays at float.MaxValue until StartSpawner sets the first spawn time.
    /// </summary>
    protected float _nextTimeToSpawn = float.MaxValue;
    protected FloatLogaritmic _spawnsPerSecond;
    protected List<GameObject> _entities = new List<GameObject>();

    protected IntLogaritmic _maxEntitiesAlive = new IntLogaritmic(1000);

    protected bool _propertiesSet;
    protected FloatLogaritmic _entityLifeTime;

    private float _endTime;

    protected int _totalEntitiesSpawned;
    protected int _totalEntitiesKilled;
    protected int _totalEntitiesSuicided;

    protected float _killTimePercentageTotal;

    public abstract void SpawnEntity();

    private void Awake()
    {
        // Keeps Update from running until StartSpawner enables the component.
        enabled = false;
    }

    protected void Update()
    {
        float currentTime = Time.time;
        if (currentTime >= _endTime)
        {
            PauseSpawner();
            return;
        }
        // No spawns happen in the final 3 seconds before _endTime.
        if (currentTime > _endTime - 3f)
        {
            return;
        }
        if (Time.time >= _nextTimeToSpawn)
        {
            // Advances by one interval even when the cap blocks the spawn, so blocked spawns are
            // skipped, not queued; at 2 per second it steps 0.5 s. At most one spawn happens per
            // frame, so a late frame catches up over the frames that follow.
            _nextTimeToSpawn += 1f / _spawnsPerSecond.GetValue();
            if (_entities.Count >= _maxEntitiesAlive.GetValue())
            {
                return;
            }

            SpawnEntity();
        }
    }

    public virtual void Reset()
    {
        if (enabled)
        {
            StopSpawner();
        }

        // Stopping first also clears entities; this call then zeroes the tallies.
        ResetSpawnerData();
    }

    public virtual void StartSpawner(float spawnerLifeTime = float.MaxValue)
    {
        if (!_propertiesSet)
        {
            Debug.LogError(">>> Starting spawner but properties haven't been set");
            return;
        }
        if (enabled)
        {
            Debug.LogWarning(">>> Starting spawner: started spawner yet");
            return;
        }

        // With the default lifetime the sum rounds to float.MaxValue, so the spawner never times
        // out.
        _endTime = Time.time + spawnerLifeTime;
        // The first spawn comes one interval after start; a rate of 0 gives an infinite interval
        // and no spawns.
        _nextTimeToSpawn = Time.time + 1f / _spawnsPerSecond.GetValue();
        enabled = true;
    }

    public void PauseSpawner()
    {
        enabled = false;
        // Leaves entities and tallies in place, unlike StopSpawner.
        StopAllCoroutines();
    }

    public void StopSpawner()
    {
        PauseSpawner();
        ClearEntities();
    }

    public void OnEntityKilledByPlayer(GameObject entity)
    {
        _totalEntitiesKilled++;

        if (OnEntityKilledEvent != null)
        {
            OnEntityKilledEvent();
        }

        RemoveEntityFromList(entity);
    }

    public void OnEntitySuicided(GameObject entity)
    {
        _totalEntitiesSuicided++;

        if (OnEntitySuicidedEvent != null)
        {
            OnEntitySuicidedEvent();
        }

        RemoveEntityFromList(entity);
    }

    public void RemoveEntityFromList(GameObject entity)
    {
        // Removes the first match; an entity that is not in the list is ignored.
        _entities.Remove(entity);
    }

    protected virtual void ClearEntities()
    {
        // Actors are gathered first so that _entities is not being walked while ToDie runs; null
        // or destroyed entries are skipped.
        List<Actor> actors = new List<Actor>();
        int count = _entities.Count;
        for (int i = 0; i < count; i++)
        {
            if (_entities[i] != null)
                actors.Add(_entities[i].GetComponent<Actor>());
        }
        for (int i = 0; i < actors.Count; i++)
        {
            if (actors[i] != null)
                actors[i].ToDie();
        }

        _entities.Clear();
    }

    public List<GameObject> GetSpawnedEntitiesList()
    {
        // Returns the live list, so any change a caller makes alters the spawner's own
        // bookkeeping.
        return _entities;
    }

    public virtual void ResetSpawnerData()
    {
        _totalEntitiesSpawned = 0;
        _totalEntitiesKilled = 0;
        _totalEntitiesSuicided = 0;

        _killTimePercentageTotal = 0;

        ClearEntities();
    }

	public float GetEntityLifeTime()
    {
        return _entityLifeTime.GetValue();
    }

    public int GetNumberOfEntitiesSpawned()
    {
        return _totalEntitiesSpawned;
    }

    public int GetEntitiesKilledByPlayer()
    {
        return _totalEntitiesKilled;
    }

    public int GetTotalEntitiesSuicided()
    {
        return _totalEntitiesSuicided;
    }

    public void SetMaxAliveEntities(int max)
    {
        // Wraps the fixed cap in an IntLogaritmic so Update reads it the same way.
        _maxEntitiesAlive = new IntLogaritmic(max);
    }
    public void SetMaxAliveEntities(IntLogaritmic max)
    {
        _maxEntitiesAlive = max;
    }
}
