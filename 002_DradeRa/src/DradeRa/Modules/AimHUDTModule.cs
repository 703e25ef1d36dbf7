/*
 * Counts ability hits and misses reported through blackboard events and publishes each running
 * total under its own blackboard key. Training start zeroes and republishes both counters, and
 * each event handler increments one counter and republishes only that value.
 */
using UnityEngine;
using DradeRa.Runtime;
using static Delegates;

namespace DradeRa.Modules
{
    [CreateAssetMenu(
        menuName = "Training/Modules/Aim Stats Module",
        fileName = "AimStatsTModule"
    )]
    [ModuleInfo("UI & HUD", "Aim HUD", "Controls the Aim Microgame HUD elements.")]
    public class AimHUDTModule : LogicTModule
    {
        [BlackboardPublish("AbilityHits")]
        private int _abilityHits;

        [BlackboardPublish("AbilityMisses")]
        private int _abilityMisses;

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            _abilityHits = 0;
            _abilityMisses = 0;
            // Publishing the zeroed values right away lets readers see 0 before the first event
            // arrives.
            this.Publish("AbilityHits", _abilityHits);
            this.Publish("AbilityMisses", _abilityMisses);
        }

        [BlackboardEvent("OnAbilityHit")]
        public void HandleHit()
        {
            _abilityHits++;
            this.Publish("AbilityHits", _abilityHits);
        }

        [BlackboardEvent("OnAbilityMiss")]
        public void HandleMiss()
        {
            _abilityMisses++;
            this.Publish("AbilityMisses", _abilityMisses);
        }
    }
}
