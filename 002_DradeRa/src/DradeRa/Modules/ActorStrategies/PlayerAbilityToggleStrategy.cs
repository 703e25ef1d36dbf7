using System;
using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Lets the player switch champion abilities on or off for a trial, from the custom settings panel.
    ///
    /// Only abilities a champion actually has are affected. A champion with a toggle off simply never
    /// casts that spell: those keys are disabled on its <see cref="SpellCasterManager"/> after setup.
    ///
    /// Each option can default off by ticking its <c>disable[X]ByDefault</c> box below; the panel then
    /// starts it unchecked, the <b>player can still switch it on</b>.
    /// </summary>
    [ModuleInfo("Actor Strategies", "Player Ability Toggles", description: "Lets the player switch individual champion abilities on or off from the custom settings panel.")]
    [CreateAssetMenu(menuName = "Training/Actor Strategies/Player Ability Toggle Strategy", fileName = "PlayerAbilityToggleStrategy")]
    public class PlayerAbilityToggleStrategy : ActorSetupStrategy
    {
        /// <summary>The casting keys in the order the panel lists them.</summary>
        public static readonly AbilityType[] AbilityTypes =
        {
            AbilityType.AbilityQ,
            AbilityType.AbilityW,
            AbilityType.AbilityE,
            AbilityType.AbilityR,
        };

        [Header("Off unless the player turns them on")]
        [BrainValue("Disable Q By Default")] public bool disableQ;
        [BrainValue("Disable W By Default")] public bool disableW;
        [BrainValue("Disable E By Default")] public bool disableE;
        [BrainValue("Disable R By Default")] public bool disableR;

        /// <summary>A key's letter, as the panel and the override editor show it.</summary>
        public static string Label(AbilityType type) => type switch
        {
            AbilityType.AbilityQ => "Q",
            AbilityType.AbilityW => "W",
            AbilityType.AbilityE => "E",
            AbilityType.AbilityR => "R",
            _ => type.ToString(),
        };

        /// <summary>The override path that edits a key.</summary>
        public static string OverridePath(AbilityType type) => $"t.ability.{Label(type)}";

        /// <summary>Whether a champion has a spell for the key at all.</summary>
        public static bool ChampionHasAbility(SpellCasterManager caster, AbilityType type)
            => caster != null && caster.GetAbility(type) != null;

        /// <summary>
        /// Whether one of the champion's abilities carries the key in its ability data.
        /// </summary>
        public static bool IsCastable(SpellCasterManager caster, AbilityType type)
        {
            // With no caster, no key counts as castable.
            if (caster == null)
            {
                return false;
            }

            // Checks each ability's own data type rather than its slot. A key is castable if any
            // ability declares it.
            foreach (BaseAbility ability in caster.GetAllAbilities())
            {
                if (ability != null && ability.AbilityDataSo != null && ability.AbilityDataSo.abilityType == type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>Whether the strategy's own field alone says the key starts switched off.</summary>
        public bool DisabledByDefault(AbilityType type)
        {
            switch (type)
            {
                case AbilityType.AbilityQ:
                    return disableQ;
                case AbilityType.AbilityW:
                    return disableW;
                case AbilityType.AbilityE:
                    return disableE;
                case AbilityType.AbilityR:
                    return disableR;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Whether the key stays usable this session — the deciding field and the player's choice.
        ///
        /// The choice is read back from the brain's own override table rather than mirrored into a
        /// field.
        /// </summary>
        public bool ShouldBeEnabled(DradeRa brain, int moduleIndex, AbilityType type)
        {
            // Looks up the player's choice in the brain's override table by module index and key
            // path, e.g. "t.ability.Q". A null brain or table counts as no choice recorded.
            ValueOverride recorded = brain?.valueOverrides?.Find(x => x.moduleIndex == moduleIndex && x.fieldName == OverridePath(type));

            // Only a non-empty constant override counts as a player choice. Other modes or empty
            // values fall back to the default box.
            if (recorded != null && recorded.mode == ValueOverride.Mode.Constant && !string.IsNullOrEmpty(recorded.constantValue))
            {
                // Only "False", in any letter case, disables the key. Any other recorded text
                // keeps it enabled.
                return !recorded.constantValue.Equals("False", StringComparison.OrdinalIgnoreCase);
            }

            // With no player choice recorded, the key is enabled unless its default box is ticked.
            return !DisabledByDefault(type);
        }

        public override void Apply(GameObject actorInstance, TrainingModule context)
        {
            ChampionController champion = actorInstance.GetComponent<ChampionController>();
            // Without a champion, a caster or a module context there is no override table to read,
            // so nothing is disabled.
            if (champion == null || champion.SpellCasterManager == null || context == null)
            {
                return;
            }

            SpellCasterManager caster = champion.SpellCasterManager;
            // Collects the keys to switch off as flags, so the caster receives them in a single
            // call.
            AbilityType offThisPass = AbilityType.None;

            foreach (AbilityType type in AbilityTypes)
            {
                // A key the champion lacks is skipped even when it is switched off, so the caster
                // is never asked to disable an ability that doesn't exist.
                if (!ChampionHasAbility(caster, type) || ShouldBeEnabled(context.Brain, context.ModuleIndex, type))
                {
                    continue;
                }

                offThisPass |= type;
            }

            // When every key stays enabled, the caster is not called at all.
            if (offThisPass != AbilityType.None)
            {
                caster.DisableAbility(offThisPass);
            }
        }
    }
}
