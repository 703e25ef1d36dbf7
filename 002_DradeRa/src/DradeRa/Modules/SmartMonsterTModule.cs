/*
 * Spawns a monster prefab bound to an actor definition, tags it "Monsters", names it with a short
 * random suffix and applies each setup strategy. Its death is reported once through
 * OnEntityKilled, whichever death callback comes first, and its self-destruction through
 * OnEntitySuicided. The most recently spawned Actor is kept in instanceActor so that GetDebugInfo
 * can show its health.
 */
using System;
using System.Collections.Generic;
using DradeRa.Modules.ActorStrategies;
using UnityEngine;

namespace DradeRa.Modules
{
    [ModuleInfo("Entities", "Smart Monster")]
    [CreateAssetMenu(menuName = "Training/Modules/Entities/Smart Monster T Module", fileName = "SmartMonsterTModule")]
    public class SmartMonsterTModule : EntityTModule
    {
        [SerializeField]
        [BrainValue("Monster Prefab", null)]
        private GameObject monsterPrefab;

        [BrainValue("Actor Definition", null)]
        [SerializeField] private ActorScriptableObject monsterDefinition;

        [BrainValue("Setup", null)]
        [SerializeField] public List<ActorSetupStrategy> setupStrategies = new List<ActorSetupStrategy>();

        [BlackboardEvent("OnEntityKilled", null)]
        protected System.Action OnEntityKilledTrigger;

        [BlackboardEvent("OnEntitySuicided", null)]
        protected System.Action OnEntitySuicidedTrigger;

        /// <summary>
        /// Replaced on each spawn, so it refers only to the latest instance even while earlier ones
        /// still exist.
        /// </summary>
        Actor instanceActor;

        protected override GameObject CreateEntityInstance(Vector3 position, Quaternion rotation)
        {
            // Both the prefab and the definition are required; otherwise an error is logged and
            // null is returned.
            if (monsterPrefab == null || monsterDefinition == null)
            {
                Debug.LogError($"[SmartMonsterTModule] Monater Prefab or Definition is missing on {name}");
                return null;
            }

            // Instantiate the prefab
            GameObject newEntity = GameObject.Instantiate(monsterPrefab, position, rotation);
            instanceActor = newEntity.GetComponent<Actor>();
            if (instanceActor == null)
            {
                Debug.LogError($"[SmartMonsterTModule] Prefab {monsterPrefab.name} is missing an Actor component.");
                // The instance without an Actor is destroyed before returning, so nothing stays in
                // the scene.
                Destroy(newEntity);
                return null;
            }

            instanceActor.SetActor(monsterDefinition.GetActorSO());
            instanceActor.tag = "Monsters"; // Monsters are enemies
            instanceActor.InitActor($"SmartMonster_{System.Guid.NewGuid().ToString().Substring(0, 5)}", true);

            instanceActor.RePosition(position);

            foreach (var strategy in setupStrategies)
            {
                if (strategy != null)
                {
                    strategy.Apply(newEntity, this);
                }
            }

            // A local flag captured by both death handlers, so a kill and the end of the death
            // animation together raise OnEntityKilled only once per monster.
            bool killReported = false;
            instanceActor.OnActorKilledByActor += (killed, killer) => { if (!killReported) { killReported = true; OnEntityKilledTrigger?.Invoke(); } };
            instanceActor.OnSelfDestroy += () => OnEntitySuicidedTrigger?.Invoke();
            instanceActor.OnActorFinishedDeadAnimation += () => { if (!killReported) { killReported = true; OnEntityKilledTrigger?.Invoke(); } };

            return newEntity;

        }

        public override IEnumerable<(string, string)> GetDebugInfo()
        {
            // The health is read when the sequence is enumerated, not when GetDebugInfo is called.
            yield return ("HP", instanceActor.GetHealth().ToString());
        }
    }
}
