/*
 * Spawns the local player champion through ChampionFactory, publishes its controller and transform
 * to the blackboard, and relays its ability hit, miss and cast callbacks and its damage callback
 * as blackboard events. After spawn, OnAfterSpawn applies summoner spells from the current
 * training config, attaches a movement restriction handler set from InputManager, sets up the
 * camera and runs the setup strategies on the new entity. Tick records once which abilities are
 * castable, and PopulateExtraControls uses that baseline to seed per-ability toggle overrides.
 * OnRestart moves the player to a random allowed spawn point and resets cooldowns, and
 * OnTrainingEnd saves the restriction handler's values back through InputManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DradeRa.Modules.ActorStrategies;
using DradeRa.Runtime;
using UnityEngine;

namespace DradeRa.Modules
{
    // Menu: Create > Training > Modules > Player Module
    [CreateAssetMenu(menuName = "Training/Modules/Player Module", fileName = "PlayerTModule")]
    [ModuleInfo("Entities", "Player", "Manages the local player character.")]
    public class PlayerTModule : EntityTModule, ICustomSettingsProvider
    {
        /// <summary>
        /// Strategies are applied in list order to the spawned player and null entries are skipped;
        /// the first PlayerAbilityToggleStrategy in this list also turns on the ability controls in
        /// PopulateExtraControls.
        /// </summary>
        [BrainValue("Setup", null)]
        [SerializeField] public List<ActorSetupStrategy> setupStrategies = new List<ActorSetupStrategy>();

        [BlackboardPublish("PlayerController", null)]
        private ChampionController _championController;

        [BlackboardPublish("PlayerTransform", null)]
        private Transform _playerTransform;

        /// <summary>
        /// Created on each spawn in AddMovementRestrictionHandler; while it is null, OnTrainingEnd
        /// saves no restriction settings.
        /// </summary>
        private MovementRestrictionHandler _movementRestrictionHandler;

        /// <summary>
        /// Flags of each ability that was castable the first time Tick found a spell caster;
        /// _abilityBaselineTaken keeps this from being recomputed on later ticks.
        /// </summary>
        private AbilityType _abilityBaseline;
        private bool _abilityBaselineTaken;

        [Header("Events")]
        [BlackboardEvent("OnAbilityHit", null)]
        public Action OnAbilityHit;

        [BlackboardEvent("OnAbilityMiss", null)]
        public Action OnAbilityMiss;

        [BlackboardEvent("OnAbilityCast", null)]
        public Action OnAbilityCast;

        [BlackboardEvent("OnPlayerTookDamage", null)]
        public Action OnPlayerTookDamage;

        /// <summary>
        /// spawnOnStart is forced on before the base start logic runs, overriding whatever value
        /// the asset holds.
        /// </summary>
        public override void OnTrainingStart()
        {
            spawnOnStart = true;
            base.OnTrainingStart();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            // The body runs only once: it waits until a controller and a spell caster exist, then
            // sets the flag so that every later tick returns here.
            if (_abilityBaselineTaken || _championController == null) return;
            SpellCasterManager scm = _championController.SpellCasterManager;
            if (scm == null) return;

            _abilityBaseline = AbilityType.None;
            // Builds the baseline by OR-ing in each castable ability: with abilities A and B
            // castable the result is A | B, and with none castable it stays None.
            foreach (AbilityType ability in PlayerAbilityToggleStrategy.AbilityTypes)
                if (PlayerAbilityToggleStrategy.IsCastable(scm, ability))
                    _abilityBaseline |= ability;
            _abilityBaselineTaken = true;
        }

        public void PopulateExtraControls(SettingsControlContext ctx)
        {
            // Ability controls are offered only when a toggle strategy is configured and the
            // player has a spell caster; otherwise no controls are added.
            var toggle = setupStrategies?.OfType<PlayerAbilityToggleStrategy>().FirstOrDefault();
            if (toggle == null) return;

            SpellCasterManager scm = _championController != null ? _championController.SpellCasterManager : null;
            if (scm == null) return;

            bool headerAdded = false;
            foreach (AbilityType ability in PlayerAbilityToggleStrategy.AbilityTypes)
            {
                if (!PlayerAbilityToggleStrategy.ChampionHasAbility(scm, ability)) continue;

                // The group header is added once, just before the first ability the champion
                // actually has, so a champion with no such ability gets no empty group.
                if (!headerAdded) { ctx.AddGroupHeader("Abilities"); headerAdded = true; }

                // The recorded baseline is used when it exists; otherwise the live castable state
                // decides.
                bool initialValue = _abilityBaselineTaken
                    ? _abilityBaseline.HasFlag(ability)
                    : PlayerAbilityToggleStrategy.IsCastable(scm, ability);
                var ov = ctx.GetOrCreateOverride(PlayerAbilityToggleStrategy.OverridePath(ability));
                // An override that already holds a value keeps it, and only an empty one gets a
                // default. The default is "True" only when the ability starts castable and the
                // strategy does not disable it by default, so a castable ability marked disabled
                // by default gets "False".
                if (string.IsNullOrEmpty(ov.constantValue))
                    ov.constantValue = initialValue && !toggle.DisabledByDefault(ability) ? "True" : "False";

                ctx.AddBoolOverrideControl(PlayerAbilityToggleStrategy.Label(ability), ov);
            }
        }

        protected override GameObject CreateEntityInstance(Vector3 position, Quaternion rotation)
        {
            // Without a BrainRunner parent, the player is created with a null parent transform.
            Transform parentTransform = null;
            if (BrainRunner != null && BrainRunner.Parent != null)
            {
                parentTransform = BrainRunner.Parent.transform;
            }


            Debug.Log($">>PlayerTModule: Requesting Player creation from ChampionFactory...");
            ChampionController newPlayer = ChampionFactory.CreatePlayer(parentTransform);

            // A null result reports a failed spawn to the caller without throwing.
            if (newPlayer == null)
            {
                Debug.LogError(">>>PlayerTModule:ChampionFactory returned NULL! Is ChampionManager initialized?");
                return null;
            }

            // The rotation is passed to RePosition as Euler angles.
            newPlayer.RePosition(position, rotation.eulerAngles);

            return newPlayer.gameObject;
        }

        protected override void OnAfterSpawn(GameObject entity)
        {
            // _playerTransform is set before the controller check, but nothing is published or
            // hooked when the controller is missing.
            _championController = entity.GetComponent<ChampionController>();
            _playerTransform = entity.transform;

            if (_championController == null)
            {
                Debug.LogError(">>> PlayerTModule Spawned entity is missing ChampionController component!");
                return;
            }

            Publish("PlayerController", _championController);
            Publish("PlayerTransform", _playerTransform);

            // --- Event Interception ---
            if (_championController.SpellCasterManager != null)
            {
                // The lambdas read the event fields when they fire, so handlers added to
                // OnAbilityHit and the other events after spawn still receive the calls.
                _championController.SpellCasterManager.AddCallbackOnHit(() => OnAbilityHit?.Invoke());
                _championController.SpellCasterManager.AddCallbackOnMiss(() => OnAbilityMiss?.Invoke());
                _championController.SpellCasterManager.OnStartingToCastEvent += (args) => OnAbilityCast?.Invoke();
            }

            _championController.OnActorTookDamage += (attacker) => OnPlayerTookDamage?.Invoke();

            var config = TrainingConfig.GetCurrentTrainingData();
            // Summoner spells are set only when the config, its training title and the spell
            // caster all exist.
            if (config != null && config.trainingTitle != null && _championController.SpellCasterManager != null)
            {
                _championController.SpellCasterManager.SetSummonerSpells(config.trainingTitle.summonerSpellsFlags);
            }

            // --- Movement Restriction (uses MobaTraining CameraController & MovementRestrictionHandler) ---
            AddMovementRestrictionHandler();

            MobaTrainingParent.SetChampionPlayer(_championController);

            // --- Camera Logic ---
            SetUpCamera();

            // --- Strategy Logic ---
            foreach (var strategy in setupStrategies)
            {
                if (strategy != null)
                {
                    // Strategies run after the camera setup and before the camera position reset,
                    // and each receives the spawned entity and this module.
                    strategy.Apply(entity, this);
                }
            }

            CameraController.ResetCameraPosition();

            Debug.Log(">>>PlayerTModule: Player initialized and setup complete.");
        }

        private void AddMovementRestrictionHandler()
        {
            if (_championController == null) return;

            // Any exception while adding or configuring the handler is logged as a warning, so the
            // rest of the spawn setup still runs.
            try
            {
                _movementRestrictionHandler = _championController.gameObject.AddComponent<MovementRestrictionHandler>();

                // Use the MobaTraining InputManager to get user settings
                _movementRestrictionHandler.SetRange(InputManager.GetMovementRestrictionRange());
                _movementRestrictionHandler.SetRecommendedValue(InputManager.GetIsMovementRestrictionRangeRecommended());
                // The handler stays attached even when the saved setting leaves it disabled.
                _movementRestrictionHandler.enabled = InputManager.GetMovementRestrictionIsEnabled();
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($">>>PlayerTModule: Failed to setup Movement Restriction: {e.Message}");
            }
        }

        private void SetUpCamera()
        {
            // All camera settings are skipped when there is no main camera.
            if (CameraController.MainCamera == null) return;

            // Sets a 40 degree field of view and a 56 degree tilt around X; panning is bounded to
            // a square from -100 to 100 on each axis.
            CameraController.MainCamera.fieldOfView = 40f;
            CameraController.MainCamera.transform.eulerAngles = new Vector3(56, 0, 0);

            CameraController.mapMinPosition = new Vector2(-100, -100);
            CameraController.mapMaxPosition = new Vector2(100, 100);

            CameraController.canZoom = true;
        }
        public override void OnRestart()
        {
            // Falls back to the world origin when no spawn points are configured.
            Vector3 spawnPos = Vector3.zero;
            if (optionalSpawnPoints != null
                && optionalSpawnPoints.spawnPoints != null
                && optionalSpawnPoints.spawnPoints.Count > 0)
            {
                List<Vector3> pool = optionalSpawnPoints.spawnPoints;

                // _enabledSpawnIndices is a comma separated list of indices into spawnPoints.
                // Entries that do not parse become -1 and are dropped along with out-of-range
                // ones, so with five points "0, 2,x,9" keeps points 0 and 2.
                if (!string.IsNullOrWhiteSpace(_enabledSpawnIndices))
                {
                    List<Vector3> filtered = _enabledSpawnIndices
                        .Split(',')
                        .Select(s => int.TryParse(s.Trim(), out int i) ? i : -1)
                        .Where(i => i >= 0 && i < optionalSpawnPoints.spawnPoints.Count)
                        .Select(i => optionalSpawnPoints.spawnPoints[i])
                        .ToList();
                    // If filtering leaves nothing, the full list is used instead.
                    if (filtered.Count > 0) pool = filtered;
                }

                // The integer overload of Random.Range excludes its upper bound, so the index
                // stays inside pool.
                int randomIndex = UnityEngine.Random.Range(0, pool.Count);
                spawnPos = pool[randomIndex];
            }
            // Requires a spawned player, because _activeEntity and _championController are used
            // without checks; the rotation is reset to zero along with the position.
            _activeEntity.GetComponent<ChampionController>().RePosition(spawnPos, new Vector3(0, 0, 0));
            _activeEntity.GetComponent<Actor>().ForceStopMovement();
            CameraController.ResetCameraPosition();

            _championController.SpellCasterManager.ResetAllCooldowns();
        }

        public override void OnTrainingEnd()
        {
            if (_movementRestrictionHandler != null)
            {
                // Saves the handler's values before the base end logic runs.
                InputManager.UpdateMovementRestrictionValuesAndSaveSettings(_movementRestrictionHandler);
            }

            base.OnTrainingEnd();
        }

    }
}
