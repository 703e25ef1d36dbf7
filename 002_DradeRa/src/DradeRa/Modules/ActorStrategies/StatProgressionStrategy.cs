/*
 * Adds over-time modifiers to a champion: one for attack speed, and one each for the Flash and
 * Ghost cooldowns. Each is gated by its own enable flag and a non-null model. Unlike
 * PlayerStatsSetupStrategy, it sets no base values first and adds a modifier even when the model's
 * scalingFactor is 0. Every modifier receives its FloatLogaritmic model and 5. The cooldown
 * modifiers also need a SpellCasterManager and the matching summoner spell to be present.
 */
using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Strategy to add a generic stat over time (attack speed, summoner spell cooldown)
    /// 
    /// Create via: Assets > Create > Training > Actor Strategies > Stat Progression
    /// </summary>
    [ModuleInfo("Actor Strategies", "Stat Progression", description: "Scales attack speed and/or summoner spells cooldowns logarithmically over time.")]
    [CreateAssetMenu(menuName = "Training/Actor Strategies/Stat Progression", fileName = "StatProgressionStrategy")]
    public class StatProgressionStrategy : ActorSetupStrategy
    {
        /// <summary>
        /// When this is true and the model is not null, an AttackSpeedOverTimeModifier is added.
        /// </summary>
        [Header("Attack Speed")]
        [BrainValue("Enable Attack Speed?")]
        public bool scaleAttackSpeed = true;
        /// <summary>
        /// The model instance goes to the modifier as is. A null model gets a warning and is
        /// skipped.
        /// </summary>
        [BrainValue("Attack Speed Model"), UserEditable("Attack Speed")]
        public FloatLogaritmic attackSpeedModel = new FloatLogaritmic(1f);

        [Header("Cooldowns")]
        [BrainValue("Enable Flash CD?")]
        public bool scaleFlashCooldown = true;
        /// <summary>
        /// The Flash model is given no min/max in UserEditable, unlike the Ghost model.
        /// </summary>
        [BrainValue("Flash CD Model"), UserEditable("Flash CD")]
        public FloatLogaritmic flashCooldownModel = new FloatLogaritmic(300);

        [BrainValue("Enable Ghost CD?")]
        public bool scaleGhostCooldown = true;
        /// <summary>
        /// The Ghost model is handed to its modifier together with the Ghost spell.
        /// </summary>
        [BrainValue("Ghost CD Model"), UserEditable("Ghost CD", Min = 0.1f, Max = 500f)]
        public FloatLogaritmic ghostCooldownModel = new FloatLogaritmic(210);

        /// <summary>
        /// A ChampionController is required even for the attack speed step, which itself only
        /// touches the Actor's GameObject.
        /// </summary>
        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            ChampionController champ = actorInstance.GetComponent<ChampionController>();
            // If it is missing, no modifier of any kind is added.
            if (champ == null)
            {
                Debug.LogWarning($"[StatProgressionStrategy] Could not find ChampionController on {actorInstance.name}");
                return;
            }

            // --- 1. Attack Speed ---
            if (scaleAttackSpeed)
            {
                if (attackSpeedModel == null)
                {
                    Debug.LogWarning($"[StatProgressionStrategy] attackSpeedModel is null on '{name}' — skipping attack speed scaling.");
                }
                else
                {
                    // AddComponent adds another component each call, so this modifier is separate
                    // from any added by PlayerStatsSetupStrategy on the same actor.
                    AttackSpeedOverTimeModifier atModifier = actorInstance.AddComponent<AttackSpeedOverTimeModifier>();
                    atModifier.SetParameters(attackSpeedModel, 5);
                }
            }

            // --- 2. Summoner Spells ---
            if (champ.SpellCasterManager != null)
            {
                // The Flash step is nested under the SpellCasterManager check, while attack speed
                // runs without it.
                if (scaleFlashCooldown)
                {
                    if (flashCooldownModel == null)
                    {
                        Debug.LogWarning($"[StatProgressionStrategy] flashCooldownModel is null on '{name}' — skipping flash CD scaling.");
                    }
                    else
                    {
                        // If the champion lacks Flash, this returns null and the step is skipped
                        // without a warning, unlike the null-model case.
                        BaseSummonerSpell summonerSpell = champ.SpellCasterManager.GetSummonerSpell(SpellType.Flash);
                        if (summonerSpell != null)
                        {
                            AbilityCooldownOverTimeModifier cdModifier = actorInstance.AddComponent<AbilityCooldownOverTimeModifier>();
                            cdModifier.SetParameters(summonerSpell, flashCooldownModel, 5);
                        }
                    }
                }

                if (scaleGhostCooldown)
                {
                    if (ghostCooldownModel == null)
                    {
                        Debug.LogWarning($"[StatProgressionStrategy] ghostCooldownModel is null on '{name}' — skipping ghost CD scaling.");
                        // This ends Apply. Because Ghost is the final step, nothing else is
                        // skipped.
                        return;
                    }
                    BaseSummonerSpell summonerSpell = champ.SpellCasterManager.GetSummonerSpell(SpellType.Ghost);
                    if (summonerSpell != null)
                    {
                        // The Ghost modifier is a separate component from the Flash one, so both
                        // can exist together.
                        AbilityCooldownOverTimeModifier cdModifier = actorInstance.AddComponent<AbilityCooldownOverTimeModifier>();
                        cdModifier.SetParameters(summonerSpell, ghostCooldownModel, 5);
                    }
                }
            }
        }
    }
}
