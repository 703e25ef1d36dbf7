/*
 * Instantiates a minion prefab, binds it to the actor definition, names it with a short random
 * suffix, tags it as an enemy and applies each setup strategy. Its death is reported once through
 * OnEntityKilled, whichever death callback comes first, and its self-destruction through
 * OnEntitySuicided.
 */
using UnityEngine;
using DradeRa.Modules.ActorStrategies;
using System.Collections.Generic;
using DradeRa.Runtime;

namespace DradeRa.Modules
{
    // Dynamic Minion Module
    [CreateAssetMenu(menuName = "Training/Modules/Smart Minion Module", fileName = "SmartMinionTModule")]
    [ModuleInfo("Entities", "Smart Minion", "Dynamic loading of minions via ActorScriptableObject and Prefab.")]
    public class SmartMinionTModule : EntityTModule
    {
        [SerializeField]
        [BrainValue("Minion Prefab", null)]
        private GameObject minionPrefab;

        [BrainValue("Actor Definition", null)]
        [SerializeField] private ActorScriptableObject minionDefinition;

        [BrainValue("Setup", null)]
        [SerializeField] public List<ActorSetupStrategy> setupStrategies = new List<ActorSetupStrategy>();

        [BlackboardEvent("OnEntityKilled", null)]
        protected System.Action OnEntityKilledTrigger;

        [BlackboardEvent("OnEntitySuicided", null)]
        protected System.Action OnEntitySuicidedTrigger;

        protected override GameObject CreateEntityInstance(Vector3 position, Quaternion rotation)
        {
            // Both the prefab and the definition are required; if either is missing, an error is
            // logged and nothing spawns.
            if (minionPrefab == null || minionDefinition == null)
            {
                Debug.LogError($"[SmartMinionTModule] Minion Prefab or Definition is missing on {name}");
                return null;
            }

            // Instantiate the prefab
            GameObject newEntity = GameObject.Instantiate(minionPrefab, position, rotation);
            Actor actor = newEntity.GetComponent<Actor>();

            // Ensure it has an Actor component
            if (actor == null)
            {
                Debug.LogError($"[SmartMinionTModule] Prefab {minionPrefab.name} is missing an Actor component.");
                // The half-built instance is destroyed, so a prefab without an Actor leaves
                // nothing in the scene.
                Destroy(newEntity);
                return null;
            }

            actor.SetActor(minionDefinition.GetActorSO());
            // The name is "SmartMinion_" followed by the first five characters of a new GUID,
            // which keeps it short but does not make it unique.
            actor.InitActor($"SmartMinion_{System.Guid.NewGuid().ToString().Substring(0, 5)}", true);


            // Setting the tag through the component changes the tag of its GameObject; this
            // happens before the strategies run, so they see the tag.
            actor.tag = "Enemies"; // Minions are enemies
            actor.RePosition(position);

            foreach (var strategy in setupStrategies)
            {
                if (strategy != null)
                {
                    strategy.Apply(newEntity, this);
                }
            }

            // A kill by another actor and the end of the death animation can both report a death;
            // only the first of them per minion raises OnEntityKilled.
            bool killReported = false;
            // killReported is a local variable captured by both death handlers, so each spawned
            // minion has its own flag.
            actor.OnActorKilledByActor += (killed, killer) => { if (!killReported) { killReported = true; OnEntityKilledTrigger?.Invoke(); } };
            // Self-destroy is not gated by killReported and is relayed on every call.
            actor.OnSelfDestroy += () => OnEntitySuicidedTrigger?.Invoke();
            actor.OnActorFinishedDeadAnimation += () => { if (!killReported) { killReported = true; OnEntityKilledTrigger?.Invoke(); } };
            
            return newEntity;
        }

    }
}
