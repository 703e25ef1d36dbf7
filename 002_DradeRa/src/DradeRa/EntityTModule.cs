/*
 * Spawns one entity per training run through a subclass-supplied factory, publishes it to the
 * blackboard and relays its kill and self-destroy outcomes as module events. Spawn draws a random
 * point from the optional spawn collection, narrowed by the index list, and otherwise uses the
 * passed position. OnTrainingStart calls Spawn at the origin when spawnOnStart is set. After a
 * successful spawn, OnAfterSpawn hooks the entity's Actor events to NotifyEntityKilled and
 * NotifyEntityFailed. OnRestart tears the entity down and reruns OnTrainingStart, and
 * OnTrainingEnd destroys the entity.
 */
using System.Linq;
using UnityEngine;
using DradeRa.Modules;

namespace DradeRa
{
    public abstract class EntityTModule : TrainingModule
    {
        [BrainValue("Spawn On Start")][SerializeField] protected bool spawnOnStart;
        [BrainValue("Initial Y Axis rotation")][SerializeField] protected float rotation;
        [BrainValue("Optional Spawn Points")][SerializeField] protected SpawnPointCollection optionalSpawnPoints;
        
        [BlackboardPublish("Spawned Entity")]
        protected GameObject _activeEntity;

        [BlackboardEvent("OnEntitySpawned")]
        protected System.Action OnEntitySpawnedTrigger;

        /// <summary>
        /// Comma-separated indices into the spawn collection; when this is empty or blank, every
        /// point can be chosen.
        /// </summary>
        [SerializeField] protected string _enabledSpawnIndices = "";
        
        public System.Action<EntityTModule> OnEntityKilledEvent;
        public System.Action<EntityTModule> OnEntityFailedEvent;

        protected abstract GameObject CreateEntityInstance(Vector3 position, Quaternion rotation);

        public void SetSpawnOnStart(bool value)
        {
            spawnOnStart = value;
        }

        /// <summary>
        /// Returns the live spawned instance, not a prefab asset, and is null before any successful
        /// spawn.
        /// </summary>
        public GameObject GetEntityPrefab()
        {
            return _activeEntity;
        }

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();

            if (spawnOnStart)
            {
                Spawn(Vector3.zero, Quaternion.Euler(0, rotation, 0));
            }
        }

        public void Spawn(Vector3 position, Quaternion rotation)
        {
            var targetPosition = position;

            // When spawn points exist, the position argument is discarded and a point is drawn at
            // random; otherwise the caller's position is used as is.
            if (optionalSpawnPoints != null && optionalSpawnPoints.spawnPoints != null && optionalSpawnPoints.spawnPoints.Count > 0)
            {
                var pointsToUse = optionalSpawnPoints.spawnPoints;
                
                // Filter based on enabled indices if provided
                if (!string.IsNullOrWhiteSpace(_enabledSpawnIndices))
                {
                    // Example with four points and the text "0, 2, x, 9": x parses to -1 and 9 is
                    // out of range, so only indices 0 and 2 remain. If no index survives, the full
                    // list is kept.
                    var indices = _enabledSpawnIndices.Split(',')
                        .Select(s => {
                            return int.TryParse(s.Trim(), out int val) ? val : -1;
                        })
                        .Where(i => i >= 0 && i < optionalSpawnPoints.spawnPoints.Count)
                        .ToList();

                    if (indices.Count > 0)
                    {
                        pointsToUse = indices.Select(i => optionalSpawnPoints.spawnPoints[i]).ToList();
                    }
                }

                // Integer Random.Range excludes its upper bound, so every index of pointsToUse can
                // be picked and none runs past the end.
                int randomIndex = Random.Range(0, pointsToUse.Count);
                targetPosition = pointsToUse[randomIndex];
            }

            GameObject instance = CreateEntityInstance(targetPosition, rotation);

            // A null instance stops here, so nothing is published, no spawn event fires and
            // _activeEntity keeps its previous value.
            if (instance == null)
            {
                Debug.LogWarning($"[EntityTModule] Module {name} failed to create an instance.");
                return;
            }

            // The field is set and published before listeners run, so OnEntitySpawned handlers can
            // read the new entity from the blackboard.
            _activeEntity = instance;
            Publish("Spawned Entity", _activeEntity);
            OnEntitySpawnedTrigger?.Invoke();
            OnAfterSpawn(_activeEntity);
        }

        protected virtual void OnAfterSpawn(GameObject entity)
        {
            Actor actor = entity.GetComponent<Actor>();
            if (actor != null)
            {
                actor.OnActorKilledByActor += (victim, attacker) =>
                {
                    // Only kills by an attacker tagged Player count; any other kill raises neither
                    // event.
                    if (attacker != null && attacker.CompareTag("Player"))
                    {
                        NotifyEntityKilled();
                    }
                };
                actor.OnSelfDestroy += () =>
                {
                    NotifyEntityFailed();
                };
            }
        }

        public override void OnRestart()
        {
            base.OnRestart();
            if (_activeEntity != null)
            {
                if (_activeEntity.GetComponent<Actor>() != null)
                {
                    _activeEntity.GetComponent<Actor>().ForceStopMovement();
                    _activeEntity.GetComponent<Actor>().ToDie();
                }
                Destroy(_activeEntity);
            }
            // Rerunning the start path spawns a fresh entity only when spawnOnStart is set.
            OnTrainingStart();
        }

        public void NotifyEntityKilled()
        {
            OnEntityKilledEvent?.Invoke(this);
        }

        public void NotifyEntityFailed()
        {
            OnEntityFailedEvent?.Invoke(this);
        }

        public override void OnTrainingEnd()
        {
            if (_activeEntity != null) Destroy(_activeEntity);

            base.OnTrainingEnd();
        }
    }
}
