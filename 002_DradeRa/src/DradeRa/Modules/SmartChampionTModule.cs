using System.Collections.Generic;
using DradeRa.Modules.ActorStrategies;
using DradeRa.Modules;
using UnityEngine;

namespace DradeRa.Modules
{
    /// <summary>
    /// Looks up an AI champion by the string form of championKey and creates it as an ally or an
    /// enemy through ChampionFactory, with no parent. It then places the champion at the requested
    /// pose, applies each setup strategy and relays the actor's death and self-destroy callbacks as
    /// blackboard events.
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Modules/Smart Champion Module", fileName = "SmartChampionTModule")]
    [ModuleInfo("Entities", "Smart Champion", "Dynamic loading of champions via ChampionKey using ChampionFactory.")]
    public class SmartChampionTModule : EntityTModule
    {
        [BrainValue("Champion Key", null)]
        [SerializeField] public ChampionKey championKey;

        [BrainValue("Ally", null)]
        [SerializeField] private bool allied = false;

        [BrainValue("Setup", null)]
        [SerializeField] public List<ActorSetupStrategy> setupStrategies = new List<ActorSetupStrategy>();

        [BlackboardEvent("OnEntityKilled", null)]
        protected System.Action OnEntityKilledTrigger;

        [BlackboardEvent("OnEntitySuicided", null)]
        protected System.Action OnEntitySuicidedTrigger;

        protected override GameObject CreateEntityInstance(Vector3 position, Quaternion rotation)
        {
            // The key is converted with ToString, so the lookup uses the key's member name.
            ChampionSO championData = ChampionManager.GetAiChampion(championKey.ToString());
            // Without champion data, the spawn fails with a logged error and returns null.
            if (championData == null)
            {
                Debug.LogError($"[SmartChampionTModule] Could not find AI ChampionSO for {championKey}");
                return null;
            }

            ChampionController controller;
            // The Ally setting alone picks the factory method, and both methods receive a null
            // parent.
            if (allied)
            {
                controller = ChampionFactory.CreateAlly(championData, null);
            }
            else
            {
                controller = ChampionFactory.CreateEnemy(championData, null);
            }

            GameObject newEntity = controller.gameObject;

            // The transform receives both position and rotation directly, and RePosition is then
            // called with the position only.
            newEntity.transform.position = position;
            newEntity.transform.rotation = rotation;
            controller.RePosition(position);

            foreach (var strategy in setupStrategies)
            {
                if (strategy != null)
                {
                    strategy.Apply(newEntity, this);
                }
            }

            // Hookup events
            Actor actor = newEntity.GetComponent<Actor>();
            // Death and self-destroy are relayed only when the champion has an Actor component.
            if (actor != null)
            {
                actor.OnActorDead += () => OnEntityKilledTrigger?.Invoke();
                actor.OnSelfDestroy += () => OnEntitySuicidedTrigger?.Invoke();
            }

            return newEntity;
        }
    }
}
