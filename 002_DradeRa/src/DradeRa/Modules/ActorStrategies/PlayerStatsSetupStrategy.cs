/*
 * Overrides a player actor's base stats at spawn. The Actor component is required, and each stat
 * is written only when its value passes its own "keep default" check. Attack speed and the Flash
 * and Ghost cooldowns are FloatLogaritmic values: GetValue() sets the starting figure, and a
 * nonzero scalingFactor also adds an over-time modifier component that receives the same
 * FloatLogaritmic and 5. Summoner cooldowns and the disable-all switch need a ChampionController
 * with a SpellCasterManager; without one they are skipped silently. The shared
 * ApplySummonerCooldown helper does the per-spell work.
 */
using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Overrides player champion stats at spawn:
    ///   - Health (0 = keep champion default)
    ///   - Movement speed (disabled or 0 = keep champion default)
    ///   - Attack damage (0 = keep champion default)
    ///   - Attack speed scalar
    ///   - Summoner spell cooldowns (0 = keep champion default)
    ///
    /// Create via: Assets > Create > Training > Actor Strategies > PlayerStats Setup Strategy
    /// </summary>
    [ModuleInfo("Actor Strategies", "Player Stats Setup", description: "Overrides the player champion's base stats on spawn.")]
    [CreateAssetMenu(menuName = "Training/Actor Strategies/PlayerStats Setup Strategy", fileName = "PlayerStatsSetupStrategy")]
    public class PlayerStatsSetupStrategy : ActorSetupStrategy
    {
        // ==========================================
        // 1. HEALTH
        // ==========================================

        [Header("Health"), BrainValue("Health"), UserEditable("Health", Min = 1, Max = 10000)]
        public int health = 600;

        /// <summary>
        /// This is written only when the option is enabled and the value is above zero. With
        /// enabled off, the default 325 is never applied.
        /// </summary>
        [Header("Movement"), BrainValue("Movement Speed"), UserEditable("Movement Speed", Min = 100, Max = 1000)]
        public OptionalInt movementSpeed = new OptionalInt() { value = 325 };

        // ==========================================
        // 3. ATTACK
        // ==========================================

        [Header("Attack")]
        [BrainValue("Attack Damage"), UserEditable("Attack Damage", Min = 0, Max = 500)]
        public int attackDamage = 60;

        /// <summary>
        /// This is applied only when initialValue is positive. With a scalingFactor of 0, the base
        /// attack speed is set once and no modifier is added.
        /// </summary>
        [BrainValue("Attack Speed"), UserEditable("Attack Speed", Min = 0.1f, Max = 20f)]
        public FloatLogaritmic attackSpeed = new FloatLogaritmic(0.65f);

        // ==========================================
        // 4. SUMMONER SPELLS
        // ==========================================

        [Header("Summoner Spells"), BrainValue("Flash Cooldown"), UserEditable("Flash Cooldown", Min = 1f, Max = 300f)]
        public FloatLogaritmic flashCooldown = new FloatLogaritmic(300f);

        /// <summary>
        /// Ghost goes through the same helper as Flash, so the same rules apply: a non-positive
        /// initialValue or a missing spell leaves the cooldown untouched.
        /// </summary>
        [BrainValue("Ghost Cooldown"), UserEditable("Ghost Cooldown", Min = 1f, Max = 210f)]
        public FloatLogaritmic ghostCooldown = new FloatLogaritmic(210f);

        /// <summary>
        /// This takes effect only when the actor has a ChampionController with a
        /// SpellCasterManager. It runs before the summoner cooldowns are set.
        /// </summary>
        [Header("Abilities"), BrainValue("Disable All Abilities?")]
        public bool disableAllAbilities = false;

        // ==========================================
        // APPLY
        // ==========================================

        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            Actor actor = actorInstance.GetComponent<Actor>();
            // Without an Actor, nothing is applied at all, including summoner cooldowns and the
            // disable-all switch.
            if (actor == null)
            {
                Debug.LogWarning($">>> PlayerStatsSetupStrategy: No Actor found on {actorInstance.name}. Skipping.");
                return;
            }

            // --- Health ---
            if (health > 0)
            {
                // Both max and current health receive the same value, so 600 yields a full
                // 600/600. A health of 0 or less leaves both untouched.
                actor.SetMaxHealth(health);
                actor.SetHealth(health);
            }

            // --- Movement speed ---
            if (movementSpeed.enabled && movementSpeed.value > 0)
            {
                actor.SetBaseMovementSpeed(movementSpeed.value);
            }

            // --- Attack damage ---
            if (attackDamage > 0)
            {
                actor.SetBaseAttackDamage(attackDamage);
            }

            // --- Attack speed scalar ---
            if (attackSpeed.initialValue > 0f)
            {
                // The check reads initialValue, but the value written is GetValue().
                actor.SetBaseAttackSpeed(attackSpeed.GetValue());

                if (attackSpeed.scalingFactor != 0f)
                {
                    // AddComponent adds a new modifier on each call. Any other strategy that adds
                    // its own AttackSpeedOverTimeModifier to this actor ends up with a separate
                    // component.
                    AttackSpeedOverTimeModifier attackSpeedModifier = actorInstance.AddComponent<AttackSpeedOverTimeModifier>();
                    attackSpeedModifier.SetParameters(attackSpeed, 5f);
                }
            }

            // --- Summoner spell cooldowns ---
            ChampionController champion = actorInstance.GetComponent<ChampionController>();
            // A missing ChampionController or SpellCasterManager skips the whole summoner and
            // abilities block without a warning.
            if (champion?.SpellCasterManager != null)
            {
                if (disableAllAbilities)
                {
                    champion.SpellCasterManager.DisableAllAbilities();
                }

                ApplySummonerCooldown(actorInstance, champion.SpellCasterManager, SpellType.Flash, flashCooldown);
                ApplySummonerCooldown(actorInstance, champion.SpellCasterManager, SpellType.Ghost, ghostCooldown);
            }
        }

        // ==========================================
        // HELPERS
        // ==========================================

        private void ApplySummonerCooldown(GameObject actorInstance, SpellCasterManager spellCaster, SpellType spellType, FloatLogaritmic cooldownParam)
        {
            // A cooldown of 0 or less keeps the spell's existing cooldown and adds no modifier.
            if (cooldownParam.initialValue <= 0f) return;

            BaseSummonerSpell spell = spellCaster.GetSummonerSpell(spellType);
            // If the champion has no spell of this type, the helper leaves without a warning.
            if (spell == null) return;

            // This writes straight into the spell's CasteableData, so the new cooldown replaces
            // the current one.
            spell.CasteableData.coolDown = cooldownParam.GetValue();

            // Each spell with a nonzero scaling factor gets its own
            // AbilityCooldownOverTimeModifier, so Flash and Ghost can add two separate components.
            if (cooldownParam.scalingFactor != 0f)
            {
                AbilityCooldownOverTimeModifier modifier = actorInstance.AddComponent<AbilityCooldownOverTimeModifier>();
                modifier.SetParameters(spell, cooldownParam, 5f);
            }
        }
    }
}
