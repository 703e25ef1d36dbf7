/*
 * Instantiates copies of a prefab at positions from an ISpawnPositions component on the same
 * object, keeps them in a list and raises events on spawn and removal. Awake disables the
 * component, so Update runs only between StartSpawner and StopSpawner, and StartSpawner needs a
 * frequency set first. Each Update that reaches the scheduled time tries one spawn and schedules
 * the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BasicSpawner : MonoBehaviour
{
    public Delegates.VoidGameObjectDelegate OnSpawnEntity;
    public Delegates.VoidVoidDelegate       OnRemoveEntity;

    
    [SerializeField] 
    protected GameObject _prefab;
    protected List<GameObject> _entities;
    protected float _time;
    protected ISpawnPositions _positions;
    protected ISpawnFrequency _frequency;
    protected IEntityProperties _entityProperties;

    /// <summary>
    /// Starts at float.MaxValue so nothing spawns until StartSpawner sets a real time.
    /// </summary>
    protected float _nextTimeToSpawn = float.MaxValue;

    /// <summary>
    /// The int constructor sets the scaling factor to zero, so this cap stays 10000 until it is
    /// replaced.
    /// </summary>
    protected IntLogaritmic _maxSpawns = new IntLogaritmic(10000);


    public List<GameObject> Entities()
    {
        return _entities;
    }

    protected void Awake()
    {
        _entities = new List<GameObject>();
        
        // Being disabled also lets StartSpawner tell whether the spawner is already running.
        enabled = false;
    }

    protected void Start()
    {
        _positions = GetComponent<ISpawnPositions>();
        if (_positions == null)
        {
            Debug.LogWarning(">>> Basic Spawner can't find ISpawnPositions on Object");
            // _positions stays null in that case, and SpawnEntity depends on it.
            return;
        }
    }

    protected virtual void Update()
    {
        if (Time.time >= _nextTimeToSpawn)
        {
            SpawnEntity();
            // Adding to the scheduled time rather than to Time.time keeps a fixed grid: started at
            // t=5 with 2-second intervals, spawns are attempted at 7, 9 and 11, and a failed
            // attempt still moves the schedule on.
            _nextTimeToSpawn += _frequency.GetSeconds();
        }
    }

    // public methods to setup the spawner

    public virtual void SetSpawnFrequency(ISpawnFrequency freq)
    {
        _frequency = freq;
    }

    public virtual void SetSpawnMaxEntities(int max)
    {
        _maxSpawns = max;
    }
    
    public virtual void SetSpawnMaxEntities(IntLogaritmic max)
    {
        _maxSpawns = max;
    }

    public virtual void SetEntityProperties(IEntityProperties entityProperties)
    {
        _entityProperties = entityProperties;
    }

    // spawner basic interface

    public virtual void SpawnEntity()
    {
        Vector3 finalPos = _positions.GetRandomPosition();
        if (_positions.canSpawn == false)
        {
            Debug.Log(">>> Basic Spawner can't find a valid position");
            return;
        }

        // The cap is compared with the live count, so removed entities free slots for new spawns.
        if (_entities.Count >= _maxSpawns.GetValue())
            return;

        _time = 0;
        var item = Instantiate(_prefab);
        item.transform.position = finalPos;

        _entityProperties?.SetEntityProperties(item);
        
        _entities.Add(item);

        OnSpawnEntity?.Invoke(_entities[_entities.Count - 1]);
    }

    public virtual void RemoveEntity(GameObject entity)
    {
        // Objects not in the list are ignored and raise no event.
        if (_entities.Contains(entity))
        {
            _entities.Remove(entity);
            Destroy(entity.gameObject);
            OnRemoveEntity?.Invoke();
        }
    }

    public virtual void ClearEntites()
    {
        // Destroys each tracked object without raising OnRemoveEntity.
        foreach (GameObject o in _entities)
            Destroy(o);
        _entities.Clear();
    }

    public virtual void StartSpawner(float spawnerLifeTime = float.MaxValue)
    {
        if (enabled)
        {
            Debug.LogWarning(">>> Starting spawner: started spawner yet");
            return;
        }

        if (_frequency == null)
        {
            Debug.LogWarning(">>> Starting spawner: Frequency not set, equals null");
            return;
        }

        _nextTimeToSpawn = Time.time + _frequency.GetSeconds();
        // Cancels a stop left over from an earlier run; with the default lifetime the spawner runs
        // until StopSpawner is called.
        CancelInvoke(nameof(StopSpawner));
        if (spawnerLifeTime != float.MaxValue)
            Invoke(nameof(StopSpawner), spawnerLifeTime);

        enabled = true;
    }

    public virtual void StopSpawner()
    {
        enabled = false;
    }
}
