/*
 * Runs a laning training round in which the player champion and one AI enemy champion share a lane
 * while minion waves spawn, and gold is the running score. Start finds the WaveController, places
 * both spawns on the lane path, builds the player, the result object and the HUD, and hooks up the
 * lane zone. UpdateStartState then creates the enemy, starts the timer and the waves, and sets the
 * Training state. Last hits, ability hits, misses and emptied zone bars all go through UpdateGold,
 * which keeps _currentGold and the HUD in step. UpdateEndState copies gold and last-hit data into
 * the result object and submits it once.
 */
using BehaviorDesigner.Runtime;
using System.Collections.Generic;
using UnityEngine;

public class LainingPhaseMicrogameManager : MobaTrainingParent
{
    [Header("Spawn Points")]
    [SerializeField] Transform _enemyAILaningSpawn;
    [SerializeField] Transform _playerSpawnPos;
    [Header("BT UI")]
    [SerializeField] BTPanelComplexTrader panel;
    [SerializeField] EnemyAIChampionsSO EnemyAIChampionList;
    [Header("Lane Utility")]
    [SerializeField] LaneZone zone;

    // General
    private ResultLainingPhaseMicrogame _resultData;
    private WaveController _waveController;
    private ChampionController _enemyAI;

    // Lane penalizer
    private bool _isOutsideZone;
    /// <summary>
    /// The penalty bar now shown, or null when none, so StopPenaltyDisplay only stops one that
    /// StartPenaltyDisplay created.
    /// </summary>
    private IDurationDisplay _currentPenaltyDisplay;
    private DurationBarApplied _durationBarApplied;

    // Regen toggle (keyboard only)
    private bool _isRegenOn = false;
    /// <summary>
    /// While true, OnGUI draws the regen banner, and UpdateTrainingState counts _regenFeedbackTimer
    /// down to clear it.
    /// </summary>
    private bool _showRegenFeedback = false;
    private float _regenFeedbackTimer = 2f;
    /// <summary>
    /// Holds the heal components of both champions, so the start-of-round disable and the H toggle
    /// reach the player and the enemy together.
    /// </summary>
    private List<HealthOverTimeModifier> _healthOverTimeModifiers = new();

    /// <summary>
    /// Per-mode values filled by one of the two CacheConfig overloads; the int cooldowns are
    /// written straight into CasteableData.coolDown.
    /// </summary>
    private struct Config
    {
        public int CooldownQ;
        public int CooldownW;
        public int CooldownE;

        public int EnemyCooldownQ;
        public int EnemyCooldownW;
        public int EnemyCooldownE;
        public int EnemyCooldownR;

        public float HealPerSecond;

        public FloatLogaritmic FlashCooldown;

        public MinionWaveDefinition WaveDefinition;
        public int WaveAmount;

        public ComplexTraderBTDefinition BTDefinition;
    }
    private Config _config;
    /// <summary>
    /// Has no lower bound: every penalty subtracts directly, so the total can go negative.
    /// </summary>
    private int _currentGold = 0;
    private int _minionsKilled = 0;

    // Lane penalty
    private class LaneZonePenalty : IDurationDisplay
    {
        private Actor _actor;
        private FloatLogaritmic _duration;

        /// <summary>
        /// Stop only raises this event; whoever subscribed after DisplayDuration receives the
        /// object decides what stopping does.
        /// </summary>
        public event Delegates.VoidVoidDelegate OnStopped;

        /// <summary>
        /// StartPenaltyDisplay creates one of these with a duration of 2 for each penalty shown.
        /// </summary>
        public LaneZonePenalty(Actor actor, float penaltyDuration)
        {
            _actor = actor;
            _duration = new FloatLogaritmic(penaltyDuration);
        }
        public FloatLogaritmic GetDuration() => _duration;
        public Actor GetTargetActor() => _actor;

        public void Stop() => OnStopped?.Invoke();
    }

    /// <summary>
    /// Read once in Awake; CreateAIEnemy uses it to pick the enemy champion and its enabled
    /// abilities.
    /// </summary>
    TrainingConfigData _configData;
    protected override void Awake()
    {
        base.Awake();
        // The flags are ORed, so the player may target minions, champions, towers and dummies.
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Minion | ActorType.Champion | ActorType.Tower | ActorType.Dummy);
        _configData = TrainingConfig.GetCurrentTrainingData();
    }
    protected override void OnDestroy()
    {
        // Uses ?. because _waveController is assigned only in Start and may not have been found.
        _waveController?.Stop();
    }
    protected override void LoadTrainingProperties()
    {
        base.LoadTrainingProperties();
        _side = MapSide.Blue;
        var closestPath = LanePathUtils.GetPathCompleteTerrain(_lane);

        // Takes four positions around the lane centre: the player gets the first and the enemy
        // spawn the last.
        Vector3[] surroundingPositions = LanePathUtils.GetPathRangeArroundCenter(closestPath, 4);
        _minionsKilled = 0;
        _playerSpawnPos.transform.position = surroundingPositions[0];

        _enemyAILaningSpawn.position = surroundingPositions[3];
    }
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Returns without doing anything for any SO that is not the standard laning type.
        if (trainingParentSo is not LainingPhaseMicrogameSO config)
            return;

        // Ends the training from the wave counter, so it depends on _waveController already being
        // assigned.
        TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        _timer = gameObject.AddComponent<ChronometerTimer>();

        CacheConfig(config);
    }
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        if (trainingParentSo is not LainingPhaseMicrogameSurvivalSO config)
            return;

        _timer = gameObject.AddComponent<ChronometerTimer>();
        // Survival gets mistake feedback and no counter-based end handler here.
        SetupMistakeHandler();

        CacheConfig(config);
    }
    private void CacheConfig(LainingPhaseMicrogameSO so)
    {
        // Standard mode: cooldowns, heal rate and wave count are fixed here, and only flash, the
        // wave setup and the behavior tree come from the SO.
        _config = new Config
        {
            CooldownQ = 5,
            CooldownW = 6,
            CooldownE = 9,

            EnemyCooldownQ = 7,
            EnemyCooldownW = 7,
            EnemyCooldownE = 10,
            EnemyCooldownR = 20,

            HealPerSecond = 300f,

            WaveAmount = 5,
            FlashCooldown = (FloatLogaritmic)so.FlashCooldown,

            WaveDefinition = so.wave,
            BTDefinition = so.definitionInstance
        };
    }
    private void CacheConfig(LainingPhaseMicrogameSurvivalSO so)
    {
        // Fields not named here keep their defaults, so HealPerSecond, WaveAmount and the player
        // cooldowns are 0 and BTDefinition is null.
        _config = new Config
        {
            FlashCooldown = new FloatLogaritmic(100f),

            WaveDefinition = new MinionWaveDefinition()
            {
                minionHealth = 100,
                wavesFrequency = 25f,
                friendsLimit = 100,
                enemyVisualTimeTotal = 180f,
                enemyVisualTimeOn = 180f
            },

            EnemyCooldownQ = 5,
            EnemyCooldownW = 4,
            EnemyCooldownE = 10,
            EnemyCooldownR = 20
        };
    }

    private void SetupMistakeHandler()
    {
        // The lives HUD response is added only for a lives-based end handler, while the red edge
        // and the audio response are always added.
        MistakeHandler = new MistakeHandler(this);

        if (TrainingEndHandler is LivesTrainingEndHandler livesHandler)
            MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, livesHandler));

        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse());
    }

    protected override void Start()
    {
        // Must run first: SetupWaveController configures it, InitializeHUD subscribes to its
        // OnWaveEnded, and the handlers read its spawner.
        _waveController = FindObjectOfType<WaveController>();

        PlayTrainingMusic();
        LoadTrainingProperties();
        // The champion has to exist before InitializeHUD and SetupLaneZonePenalizer, which both
        // use _championPlayer.
        InstantiateChampion();
        // Created before any event can fire, because the hit, miss and last-hit handlers all write
        // into _resultData.
        InitializeResultData();
        InitializeHUD();
        InitializeEnvironment();
        InitializeObstacles();

        SetupWaveController();
        SetupLaneZonePenalizer();

        CursorController.instance.DefineDefaultCursor(CursorSprite.Default);
        // UpdateStartState later replaces this state with Training.
        cvv = TrainingState.Start;
    }
    private void SetupLaneZonePenalizer()
    {
        // The bar component lives on the player, so the penalty bar follows that champion.
        _durationBarApplied = _championPlayer.gameObject.AddComponent<DurationBarApplied>();
        _durationBarApplied.OnPatienceBarEmptied += OnLaneZonePenalzied;
        zone.OnIsInsideZoneChanged += OnLaneZoneStatusChanged;
    }

    /// <summary>
    /// Each emptied bar costs 20 gold; if the player is still outside the zone, a fresh penalty
    /// display starts.
    /// </summary>
    private void OnLaneZonePenalzied()
    {
        if (_isOutsideZone)
            StartPenaltyDisplay();

        // Gold penalty for each emptied patience bar
        UpdateGold(-20, _championPlayer.transform.position);
    }

    /// <summary>
    /// Acts only on real transitions, so repeated reports of the same state neither restart nor
    /// stop the bar twice.
    /// </summary>
    private void OnLaneZoneStatusChanged(bool isInside)
    {
        if (!isInside && !_isOutsideZone)
        {
            _isOutsideZone = true;
            StartPenaltyDisplay();
        }
        else if (isInside && _isOutsideZone)
        {
            _isOutsideZone = false;
            StopPenaltyDisplay();
        }
    }
    private void StartPenaltyDisplay()
    {
        // Stays silent if the player or the bar component is missing, for example before
        // SetupLaneZonePenalizer has run.
        if (_championPlayer == null || _durationBarApplied == null) return;

        _currentPenaltyDisplay = new LaneZonePenalty(_championPlayer, 2f);
        _durationBarApplied.DisplayDuration(_currentPenaltyDisplay);
    }

    private void StopPenaltyDisplay()
    {
        // Clearing the reference after Stop keeps a second call, or a later re-entry, from
        // stopping a display that is already gone.
        if (_currentPenaltyDisplay != null)
        {
            (_currentPenaltyDisplay as LaneZonePenalty)?.Stop();
            _currentPenaltyDisplay = null;
        }
    }
    private void SetupWaveController()
    {
        // Does nothing when Start found no WaveController.
        if (_waveController != null)
            _waveController.SetProperties(_config.WaveDefinition, true, _lane);
    }
    protected override void InstantiateChampion()
    {
        // The base call creates _championPlayer, and the setup steps below all rely on it.
        base.InstantiateChampion();

        SetupPlayerCore();
        SetupPlayerAbilities();
        SetupPlayerMovement();

        _championPlayer.OnActorReceivedAbility += PlayerRecievedAbility;
        _championPlayer.ActorLastHitEvent += OnActorLastHit;
        // Player death ends the training immediately.
        _championPlayer.OnActorDead += ForceEndTraining;
    }

    void OnActorLastHit(AttackResult attackResult)
    {
        OnTrainingMechanicSuccess?.Invoke();

        // Replaces the list with the spawner's full dead-minion record on every last hit, rather
        // than appending to it.
        _resultData.ResultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();
        _minionsKilled++;
        _hudController.UpdateParameter(ScoreType.MinionsKilled, _minionsKilled.ToString());

        // Adds the gold reported by the attack, with the pop-up shown at the killed target.
        UpdateGold(attackResult.gold, attackResult.target.transform.position);
    }

    void PlayerRecievedAbility(List<IEffect> list)
    {
        // An ability landing on the player counts both as GotHit and as an enemy aim hit.
        _resultData.GotHit++;
        _resultData.EnemyResultsAim.abilityHits++;

        // Gold penalty for being hit
        UpdateGold(-20, _championPlayer.transform.position);
    }

    private void SetupPlayerCore()
    {
        if (_playerSpawnPos != null)
        {
            _championPlayer.RePosition(_playerSpawnPos.position);
        }

        var healthOperationOverTime = _championPlayer.gameObject.AddComponent<HealthOverTimeModifier>();
        // Gives 300 heal per second in standard mode; the heal is disabled again in
        // UpdateStartState until H is pressed.
        healthOperationOverTime.SetParameters(_config.HealPerSecond, true, 1);
        _healthOverTimeModifiers.Add(healthOperationOverTime);

        // Both champions use the same max health of 1400.
        _championPlayer.SetMaxHealth(1400);

        if (zone != null)
            zone.SetTarget(_championPlayer.transform);

        CameraController.ResetCameraPosition();
    }

    private void SetupPlayerAbilities()
    {
        // R is in the mask, so it gets int.MaxValue as its cooldown and is then disabled at the
        // end of this method.
        ApplySelectiveAbilityCooldowns(_championPlayer, _config.CooldownQ, _config.CooldownW, _config.CooldownE, int.MaxValue, AbilityType.AbilityQ | AbilityType.AbilityW | AbilityType.AbilityE | AbilityType.AbilityR);

        // Subscribe to ability misses - deduct gold when player misses
        foreach (AbilityType ability in System.Enum.GetValues(typeof(AbilityType)))
        {
            // Only aimable abilities can be missed, so only they get a miss callback; None is
            // skipped because every mask has it.
            if (ability != AbilityType.None && _championPlayer.ChampionDataSo.AimAbilities.HasFlag(ability))
            {
                _championPlayer.SpellCasterManager.GetAbility(ability).AddCallbackOnMissedAbility(OnPlayerMissedAbility);
            }
        }

        // Runs after the miss callbacks are attached, so R can still have one if it is aimable.
        _championPlayer.SpellCasterManager.DisableAbility(AbilityType.AbilityR);
    }

    private void OnPlayerMissedAbility()
    {
        // Gold penalty for missing an ability
        _resultData.PlayerResultsAim.abilityMisses++;
        // A miss costs 10 gold, half of the penalty for being hit.
        UpdateGold(-10, _championPlayer.transform.position);
    }

    private void SetupPlayerMovement()
    {
        var flash = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash);

        // Survival drives flash through a cooldown-over-time component that starts from
        // FlashCooldown (100) with a parameter of 5; standard mode sets a single fixed cooldown
        // instead.
        if (_isSurvival)
        {
            var cooldownOverTime = _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>();
            cooldownOverTime.SetParameters(flash, _config.FlashCooldown, 5f);
        }
        else if (flash != null)
        {
            flash.CasteableData.coolDown = _config.FlashCooldown.GetValue();
        }
    }

    protected override void InitializeHUD()
    {
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
        _hudController.SetParameters(ScoreType.MinionsKilled
            | ScoreType.Rounds | ScoreType.Gold);
        _hudController.UpdateParameter(ScoreType.Gold, _currentGold.ToString());
        // Shows "1/5" in standard mode and "1/∞" in survival before any wave has ended.
        _hudController.UpdateParameter(ScoreType.Rounds, 1 + "/" + (_isSurvival ? "∞" : _config.WaveAmount.ToString()));

        // Survival keeps the timer on the HUD, while standard mode hides it.
        if (!_isSurvival)
            _hudController.RemoveParameters(ScoreType.Timer);

        // After each wave ends, the rounds text shows Counter.Value + 1 over the same total.
        _waveController.OnWaveEnded += () => _hudController.UpdateParameter(ScoreType.Rounds, (_waveController.Counter.Value + 1) + "/" + (_isSurvival ? "∞" : _config.WaveAmount.ToString()));
    }

    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.FULL_MAP);
    }
    protected override void InitializeObstacles()
    {
        // DO NOT InitializeObstacles
    }
    protected void InitializeResultData()
    {
        _resultData = new ResultLainingPhaseMicrogame();

        // Reads the training data again rather than using _configData, which Awake has already
        // filled.
        TrainingConfigData configData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(configData.trainingTitle);
        _resultData.level = configData.level;
        _resultData.SaveChampionData(configData.championSO);

        // Called after title, level and champion are set, so that it resets only the counters.
        _resultData.InitializeValues();
    }
    protected override void UpdateStartState()
    {
        enabled = true;

        // Uses int.MaxValue as the limit, so the chronometer effectively runs until StopTimer in
        // UpdateEndState.
        _timer.StartTimer(int.MaxValue);

        cvv = TrainingState.Training;

        // The enemy exists only from this point on; earlier handlers never touch _enemyAI.
        CreateAIEnemy();

        // Keeps a lives-based handler; any other handler is swapped for a counter on the waves.
        if (TrainingEndHandler is not LivesTrainingEndHandler)
        {
            TrainingEndHandler = new CounterTrainingEndHandler(_waveController.Counter, this);
        }

        // Start Waves
        _waveController?.StartWaves(_config.WaveAmount);

        // Disable health regen until toggled with H
        foreach (var modifier in _healthOverTimeModifiers)
            modifier.Disable();

        // Raises the static start event after waves and the enemy are running.
        TrainingParent.OnTrainingStart?.Invoke();
    }
    private void CreateAIEnemy()
    {
        // Builds the enemy from the AI champion named in the training data, parented to this
        // object.
        _enemyAI = ChampionFactory.CreateEnemy(ChampionManager.GetAiChampion(_configData.GetAIChampion().championName), transform);

        if (_enemyAILaningSpawn != null)
            _enemyAI.RePosition(_enemyAILaningSpawn.position);

        _enemyAI.OnActorReceivedAbility += OnEnemyRecievedAbility;
        // Enemy death also ends the training.
        _enemyAI.OnActorDead += ForceEndTraining;

        var healthOperationOverTime = _enemyAI.gameObject.AddComponent<HealthOverTimeModifier>();
        healthOperationOverTime.SetParameters(_config.HealPerSecond, true, 1);
        _healthOverTimeModifiers.Add(healthOperationOverTime);

        _enemyAI.SetMaxHealth(1400);

        // Only abilities in the configured mask get the enemy cooldowns; the rest get 999999
        // through ApplyOrDisableAbility.
        ApplySelectiveAbilityCooldowns(_enemyAI, _config.EnemyCooldownQ, _config.EnemyCooldownW, _config.EnemyCooldownE, _config.EnemyCooldownR, _configData.GetAIChampion().EnabledAbilities);

        // Subscribe to enemy AI ability misses
        foreach (AbilityType ability in System.Enum.GetValues(typeof(AbilityType)))
        {
            if (ability != AbilityType.None && _enemyAI.ChampionDataSo.AimAbilities.HasFlag(ability))
            {
                _enemyAI.SpellCasterManager.GetAbility(ability).AddCallbackOnMissedAbility(OnEnemyAIMissedAbility);
            }
        }

        // The enemy always gets a fixed flash cooldown, even in survival, where the player's flash
        // is driven over time.
        ApplyFlashCooldown(_enemyAI, _config.FlashCooldown);

        // Runs last, so the tree starts on an enemy that is already placed, healed and configured.
        SetupEnemyBehaviorTree();
    }

    private void OnEnemyAIMissedAbility()
    {
        _resultData.EnemyResultsAim.abilityMisses++;
    }
    private void OnEnemyRecievedAbility(List<IEffect> list)
    {
        // An ability landing on the enemy is a player aim hit and earns 30 gold, with the pop-up
        // shown at the enemy.
        _resultData.PlayerResultsAim.abilityHits++;
        _resultData.EnemyHit++;

        // Player gets gold bonus for hitting enemy with ability
        UpdateGold(30, _enemyAI.gameObject.transform.position);
    }

    private void SetupEnemyBehaviorTree()
    {
        // Attaches the tree built from the cached definition and passes it back, so its "Lane"
        // variable can be set to this training's lane.
        BTAssembler.AddBehavior(_config.BTDefinition, _enemyAI, out BehaviorTree thisBehavior);
        SharedLane lane = new SharedLane() { Value = _lane };
        thisBehavior.SetVariable("Lane", lane);

        if (panel != null)
        {
            panel.SetBehaviorTree(thisBehavior);
        }
    }

    protected override void UpdateTrainingState()
    {
        // Toggle health regen with H key
        if (Input.GetKeyDown(KeyCode.H))
        {
            ToggleHealthRegen();
        }

        // Auto-hide feedback after 2.5 seconds
        if (_showRegenFeedback)
        {
            // Counts down by frame time from the value set in ToggleHealthRegen.
            _regenFeedbackTimer -= Time.deltaTime;
            if (_regenFeedbackTimer <= 0f)
            {
                _showRegenFeedback = false;
            }
        }

        // Polled every training frame; once it reports the end, the state moves to End.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
        }
    }

    private void ToggleHealthRegen()
    {
        Debug.Log("ToggleHealthRegen");
        foreach (var modifier in _healthOverTimeModifiers)
            modifier.Toggle();
        // Flips the banner flag alongside the modifiers; it starts false because regen is disabled
        // at round start.
        _isRegenOn = !_isRegenOn;
        _showRegenFeedback = true;
        // The banner stays up for 2.5 seconds after each press.
        _regenFeedbackTimer = 2.5f;
    }

    protected override void UpdateEndState()
    {
        // Only process the end state once
        if (cvv == TrainingState.None) return;

        // Disabling the component stops further Update-driven logic.
        enabled = false;
        _timer.StopTimer();
        _hudController.StopCountdown();

        _waveController?.Stop();

        _resultData.ResultsGold.TotalGold = _currentGold;

        // Takes one final copy of the dead-minion record, since the last one came from the most
        // recent last hit.
        if (_waveController != null && _waveController.EnemySpawner != null)
            _resultData.ResultsLasthit.lastHitMinionDatas = _waveController.EnemySpawner.GetDeadMinionsByAttack();

        if (_enemyAI != null)
        {
            // Removing the behavior tree stops the AI from acting before it is put to idle.
            Destroy(_enemyAI.GetComponent<BehaviorTree>());
            _enemyAI.ToIdle();
        }

        // Gold and last-hit data must be copied into _resultData before this call.
        FinalizeAndSubmitResults();

        DisableChampionInput();

        cvv = TrainingState.None;
    }

    private void FinalizeAndSubmitResults()
    {
        SetResults(_resultData);
    }

    private void ApplySelectiveAbilityCooldowns(ChampionController champion, int cdQ, int cdW, int cdE, int cdR, AbilityType enabledAbilities)
    {
        // Skips champions that lack a SpellCasterManager component.
        if (champion == null || !champion.TryGetComponent(out SpellCasterManager spellCasterManager))
            return;

        ApplyOrDisableAbility(spellCasterManager, AbilityType.AbilityQ, cdQ, enabledAbilities);
        ApplyOrDisableAbility(spellCasterManager, AbilityType.AbilityW, cdW, enabledAbilities);
        ApplyOrDisableAbility(spellCasterManager, AbilityType.AbilityE, cdE, enabledAbilities);
        ApplyOrDisableAbility(spellCasterManager, AbilityType.AbilityR, cdR, enabledAbilities);
    }

    private void ApplyOrDisableAbility(SpellCasterManager spellCasterManager, AbilityType abilityType, int cooldown, AbilityType enabledAbilities)
    {
        var ability = spellCasterManager.GetAbility(abilityType);
        if (ability == null) return;

        // For example, an enemy whose mask lacks E gets 999999 for E, and any negative cooldown
        // also falls back to 999999.
        if ((enabledAbilities & abilityType) != 0 && cooldown >= 0)
        {
            ability.CasteableData.coolDown = cooldown;
        }
        else
        {
            // The ability is kept but put on a very long cooldown instead of being removed.
            ability.CasteableData.coolDown = 999999;
        }
    }

    private void ApplyFlashCooldown(ChampionController champion, FloatLogaritmic flashCd)
    {
        // Skips a missing champion or a missing cooldown value.
        if (champion == null || flashCd == null) return;

        var flashSpell = champion.SpellCasterManager.GetSummonerSpell(SpellType.Flash);
        if (flashSpell != null)
        {
            flashSpell.CasteableData.coolDown = flashCd.GetValue();
        }
    }

    /// <summary>
    /// The default zero vector means no pop-up; only the total and the HUD change.
    /// </summary>
    private void UpdateGold(int amount, Vector3 positionToSpawnGold = new Vector3())
    {
        _currentGold += amount;
        _hudController.UpdateParameter(ScoreType.Gold, _currentGold.ToString());

        // A caller whose position is exactly the origin gets no gold pop-up either.
        if (positionToSpawnGold != new Vector3())
            CanvasUIElementsSpawner.instance.InstantiateGold(amount, positionToSpawnGold, true);
    }

    private void OnGUI()
    {
        if (!_showRegenFeedback) return;

        float w = 220f, h = 28f;
        // Centres the box with a 5-pixel nudge; on a 1920-wide screen, (1920 − 220 + 5) × 0.5 =
        // 852.5.
        float x = (Screen.width - w + 5) * 0.5f;
        float y = 15f;

        Rect rect = new Rect(x, y, w, h);
        // The previous GUI color is restored at the end so that other OnGUI drawing is not tinted.
        Color old = GUI.color;

        // Green means regen is on and red means off, both drawn at 0.85 alpha.
        GUI.color = _isRegenOn
            ? new Color(0f, 0.5f, 0f, 0.85f)
            : new Color(0.5f, 0f, 0f, 0.85f);

        GUI.Box(rect, GUIContent.none);
        GUI.Label(rect, _isRegenOn ? "Health Regen: ON  (H)" : "Health Regen: OFF  (H)");

        GUI.color = old;
    }
}
