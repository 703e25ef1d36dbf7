/*
 * Counts ability hits from the "OnHitAbility" blackboard event, publishes the total and mirrors it
 * onto a HUDController when one exists in the scene. Training start zeroes the count, sets the HUD
 * up for the AbilitiesHit score type, then shows "0".
 */
using System;
using UnityEngine;
using DradeRa.Runtime;

namespace DradeRa.Modules
{
    [CreateAssetMenu(
        menuName = "Training/Modules/Aim Scoring Module",
        fileName = "AimScoringTModule"
    )]
    [ModuleInfo("Scoring & Rules", "Aim Scoring", "Scores aim hits by listening to hit events.")]
    public class AimScoringTModule : LogicTModule
    {
        [BlackboardPublish("AbilityHits")]
        private int _abilityHits;

        [BlackboardEvent("OnHitAbility")]
        public void HandleHit()
        {
            _abilityHits++;
            this.Publish("AbilityHits", _abilityHits);
            // The HUD is looked up again on every hit rather than stored; when none is found, only
            // the published value changes.
            HUDController hud = UnityEngine.Object.FindObjectOfType<HUDController>();
            if (hud != null)
                hud.UpdateParameter(ScoreType.AbilitiesHit, _abilityHits.ToString());
        }

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            _abilityHits = 0;
            this.Publish("AbilityHits", _abilityHits);

            HUDController hud = UnityEngine.Object.FindObjectOfType<HUDController>();
            if (hud != null)
            {
                // SetParameters runs before the first UpdateParameter, so the score type is
                // configured before any value is written for it.
                hud.SetParameters(ScoreType.AbilitiesHit);
                hud.UpdateParameter(ScoreType.AbilitiesHit, "0");
            }
        }
    }
}
