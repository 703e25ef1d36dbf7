/*
 * Lets each champion ability be switched off for a run, using two passes over the player's spell
 * caster. The first tick that finds a caster records which of Q, W, E and R are castable as a
 * baseline. The next tick disables every carried ability whose saved toggle says it should be off,
 * or whose design default does when no toggle is saved. Settings panels get one bool toggle per
 * carried ability. Each toggle is seeded from the baseline (or from the live spells before a
 * baseline exists) together with the design defaults. Toggles are stored as overrides keyed by
 * module index and a path built from the ability letter.
 */
using System;
using DradeRa.Runtime;
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Player Abilities Module", fileName = "PlayerAbilityTModule")]
    [ModuleInfo("Entities", "Player Abilities", "Lets the player switch individual champion abilities off. Reads the training's own setup until a toggle is changed.")]
    public class PlayerAbilityTModule : TrainingModule, ICustomSettingsProvider
    {
        /// <summary>
        /// Every loop in the module walks this array, so only these four abilities are ever
        /// recorded, offered or disabled.
        /// </summary>
        public static readonly AbilityType[] AbilityTypes =
            { AbilityType.AbilityQ, AbilityType.AbilityW, AbilityType.AbilityE, AbilityType.AbilityR };

        // Design default per ability type; the player's toggle owns the flag once touched.
        [BrainValue("Disable Q By Default")]
        [Header("Design-time defaults")]
        public bool disableQ;

        [BrainValue("Disable W By Default")]
        public bool disableW;

        [BrainValue("Disable E By Default")]
        public bool disableE;

        [BrainValue("Disable R By Default")]
        public bool disableR;

        private ChampionController _player;
        private AbilityType _baseline;
        private bool _baselineTaken;
        /// <summary>
        /// Set after the disable pass, so abilities are disabled once per run rather than every
        /// tick.
        /// </summary>
        private bool _applied;

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            // Cleared so Caster looks the player up again for the new run.
            _player = null;
            _baseline = AbilityType.None;
            _baselineTaken = false;
            _applied = false;
        }

        // Every path no-ops while the caster is missing.
        public override void Tick(float dt)
        {
            base.Tick(dt);

            SpellCasterManager caster = Caster();
            if (caster == null)
            {
                return;
            }

            if (!_baselineTaken)
            {
                // First tick: record which abilities are currently castable.
                _baseline = AbilityType.None;
                foreach (AbilityType type in AbilityTypes)
                {
                    if (IsCastable(caster, type))
                    {
                        _baseline |= type;
                    }
                }

                _baselineTaken = true;
                // Returning here puts the disable pass on a later tick, so the baseline reflects
                // the spells before any are disabled.
                return;
            }

            if (_applied)
            {
                return;
            }

            // Second tick: disable every carried ability that should not be enabled.
            AbilityType apply = AbilityType.None;
            foreach (AbilityType type in AbilityTypes)
            {
                if (ChampionHasAbility(caster, type) && !ShouldBeEnabled(type))
                {
                    apply |= type;
                }
            }

            if (apply != AbilityType.None)
            {
                caster.DisableAbility(apply);
            }

            _applied = true;
        }

        // One toggle per ability the champion actually carries.
        public void PopulateExtraControls(SettingsControlContext ctx)
        {
            SpellCasterManager caster = Caster();
            if (caster == null)
            {
                return;
            }

            foreach (AbilityType type in AbilityTypes)
            {
                if (!ChampionHasAbility(caster, type))
                {
                    continue;
                }

                // Unsaved panel: the prefab's live spell state is the defaults; later opens: baseline.
                bool was = _baselineTaken ? _baseline.HasFlag(type) : IsCastable(caster, type);

                ValueOverride valueOverride = ctx.GetOrCreateOverride(OverridePath(type));
                // An empty value means the toggle was never saved; a saved value is kept so the
                // player's choice survives reopening. Q castable with disableQ false seeds True;
                // with disableQ true it seeds False.
                if (string.IsNullOrEmpty(valueOverride.constantValue))
                {
                    valueOverride.constantValue = was && !DisabledByDefault(type) ? "True" : "False";
                }

                ctx.AddBoolOverrideControl(Label(type), valueOverride);
            }
        }

        public static string Label(AbilityType type)
        {
            return type switch
            {
                AbilityType.AbilityQ => "Q",
                AbilityType.AbilityW => "W",
                AbilityType.AbilityE => "E",
                AbilityType.AbilityR => "R",
                _ => type.ToString(),
            };
        }

        public static string OverridePath(AbilityType type)
        {
            // For Q this gives t.ability.Q; ShouldBeEnabled searches overrides by this same
            // string, so both sides must build it identically.
            return "t.ability." + Label(type);
        }

        public static bool ChampionHasAbility(SpellCasterManager caster, AbilityType type)
        {
            return caster != null && caster.GetAbility(type) != null;
        }

        /// <summary>
        /// Unlike ChampionHasAbility, this scans all abilities for one whose data names the type,
        /// instead of asking the caster for the type directly.
        /// </summary>
        public static bool IsCastable(SpellCasterManager caster, AbilityType type)
        {
            if (caster == null)
            {
                return false;
            }

            foreach (BaseAbility ability in caster.GetAllAbilities())
            {
                if (ability != null && ability.AbilityDataSo != null && ability.AbilityDataSo.abilityType == type)
                {
                    return true;
                }
            }

            return false;
        }

        private bool DisabledByDefault(AbilityType type)
        {
            return type switch
            {
                AbilityType.AbilityQ => disableQ,
                AbilityType.AbilityW => disableW,
                AbilityType.AbilityE => disableE,
                AbilityType.AbilityR => disableR,
                _ => false,
            };
        }

        // The player's toggle wins; an untouched toggle falls back to the design default.
        private bool ShouldBeEnabled(AbilityType type)
        {
            ValueOverride valueOverride = Brain?.valueOverrides?.Find(x => x.moduleIndex == ModuleIndex && x.fieldName == OverridePath(type));
            if (valueOverride == null || valueOverride.mode != ValueOverride.Mode.Constant || string.IsNullOrEmpty(valueOverride.constantValue))
            {
                return !DisabledByDefault(type);
            }

            // Any stored value other than False, compared without case, counts as enabled, so an
            // unrecognised string keeps the ability on.
            return !valueOverride.constantValue.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase);
        }

        private SpellCasterManager Caster()
        {
            if (_player == null)
            {
                // Cached once found; while no player exists, the lookup repeats on every call.
                _player = MobaTrainingParent.GetChampionPlayer();
            }

            return _player != null ? _player.SpellCasterManager : null;
        }
    }
}
