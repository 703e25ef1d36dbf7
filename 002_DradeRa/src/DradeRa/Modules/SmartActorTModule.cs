/*
 * Instantiates the configured prefab and, when possible, gives its Actor the actor data and a name
 * built from the data's name and this module's instance ID. It then applies each setup strategy
 * and relays the actor's death and self-destroy callbacks as the OnEntityKilled and
 * OnEntitySuicided blackboard events.
 */
using UnityEngine;
using DradeRa.Modules.ActorStrategies;
using System.Collections.Generic;
using DradeRa.Runtime;

namespace DradeRa.Modules
{
    // Generic Smart Actor Module
    // Menu: Create > Training > Modules > Smart Actor Module
    [CreateAssetMenu(menuName = "Training/Modules/Smart Actor Module", fileName = "SmartActorTModule")]
    [ModuleInfo("Entities", "Smart Actor", "Spawns and manages an AI-driven actor.")]
    public class SmartActorTModule : EntityTModule
    {
        [SerializeField]
        [BrainValue("Prefab", null)]
        private GameObject prefab;

        [SerializeField]
        [BrainValue("ActorData", null)]
        private ActorScriptableObject actorData;

        [BrainValue("Setup", null)]
        [SerializeField] public List<ActorSetupStrategy> setupStrategies = new List<ActorSetupStrategy>();

        [BlackboardEvent("OnEntityKilled", null)]
        protected System.Action OnEntityKilledTrigger;

        [BlackboardEvent("OnEntitySuicided", null)]
        protected System.Action OnEntitySuicidedTrigger;

        protected override GameObject CreateEntityInstance(Vector3 position, Quaternion rotation)
        {
            // A missing prefab yields null without logging anything.
            if (prefab == null)
            {
                return null;
            }

            GameObject newEntity = GameObject.Instantiate(prefab, position, rotation);
            Actor actor = newEntity.GetComponent<Actor>();

            // Actor setup is skipped when the prefab has no Actor or no data is set, but the
            // strategies still run on the instance.
            if (actor != null && actorData != null)
            {
                actor.SetActor(actorData.Clone().GetActorSO());
                // The suffix is this module's instance ID, so every spawn from the same module
                // asset gets the same name.
                actor.InitActor($"{actorData.name}_{GetInstanceID()}", true);
            }

            foreach (var strategy in setupStrategies)
            {
                if (strategy != null)
                {
                    strategy.Apply(newEntity, this);
                }
            }

            // Events are hooked after the strategies have run, and only when an Actor exists.
            if (actor != null)
            {
                actor.OnActorDead += () => OnEntityKilledTrigger?.Invoke();
                actor.OnSelfDestroy += () => OnEntitySuicidedTrigger?.Invoke();
            }
            return newEntity;
        }
        public override void OnTrainingEnd()
        {
            base.OnTrainingEnd();
        }

    }
}
