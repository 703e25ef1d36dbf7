/*
 * Runs a peeling drill in the bot lane. The player guards an AI ally that wanders the lane while
 * chasing enemy casters spawn. The player earns gold for shielding and for taking hits, and loses
 * gold when the ally is hit. SetTrainingProperties (timed) or SetSurvivalProperties (lives) picks
 * the timer and end handler, builds _config and spawns the ally. InstantiateChampion then applies
 * _config to the player, so one of those two methods must have run first. UpdateStartState starts
 * the timer and spawner, UpdateTrainingState polls the end handler, and UpdateEndState cleans up
 * once and hands _resultData to the base class.
 */
using System;
using System.Linq;
using UnityEngine;

public class PeelingMicrogameManager : MobaTrainingParent
{
    /// <summary>
    /// Looked up through ChampionManager.GetAiChampion when the ally is spawned.
    /// </summary>
    private const string ALLY_CHAMPION_NAME = "Ezreal";
    /// <summary>
    /// Passed to GetPathRangeArroundCenter to cut the full bot-lane path down around its center.
    /// </summary>
    private const int ALLY_PATH_RANGE = 3;
    private const int CHAMPION_REVIVE_TIME = 5;
    /// <summary>
    /// A single hit breaks the player's SpellShield.
    /// </summary>
    private const int SHIELD_HITS_TO_DESTROY = 1;
    /// <summary>
    /// Distance passed for the player target in ConfigSpawner; the ally target is registered with
    /// -1 instead.
    /// </summary>
    private const int SPAWN_DISTANCE_FROM_PLAYER = 5;

    [SerializeField] private Transform allySpawnPoint;
    [SerializeField] private GameObject markerPrefab;

    private ResultPeelingMicrogame _resultData;
    /// <summary>
    /// Added at runtime in Awake and subscribed in OnEnable. Unity runs Awake before OnEnable, so
    /// the tracker exists when the handler is attached.
    /// </summary>
    private ShieldTracker _shieldTracker;
    private ChasingCastersSpawner _championSpawner;
    private SpawnPositionsAwayFromTargets _spawnPositions;
    /// <summary>
    /// _championPosition and _championRotation are computed in SetupChampionPath and applied only
    /// when the drill starts, in RepositionChampion.
    /// </summary>
    private Vector3 _championPosition;
    private Vector3 _championRotation;
    private Vector3[] _allyPath;
    private ChampionController _allyChampion;
    private PeelingTrainingConfig _config;
    /// <summary>
    /// Running gold shown on the HUD. Ally hits subtract from it, so it can go negative.
    /// </summary>
    private int _currentGold;

    #region Unity Lifecycle

    protected override void Awake()
    {
        base.Awake();
        InitializeComponents();
    }

    private void OnEnable()
    {
        SubscribeToEvents();
    }

    private void OnDisable()
    {
        UnsubscribeFromEvents();
    }

    #endregion

    #region Initialization

    private void InitializeComponents()
    {
        _championSpawner = GetComponent<ChasingCastersSpawner>();
        _shieldTracker = gameObject.AddComponent<ShieldTracker>();
        _spawnPositions = GetComponent<SpawnPositionsAwayFromTargets>();
    }

    #endregion

    #region Event Handling

    private void SubscribeToEvents()
    {
        _shieldTracker.OnShieldTookHit += OnAbilityShielded;
    }

    private void UnsubscribeFromEvents()
    {
        _shieldTracker.OnShieldTookHit -= OnAbilityShielded;
    }

    #endregion

    #region Configuration

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // A mismatched asset type returns here with nothing set, leaving _config as an empty
        // struct with null fields.
        if (trainingParentSo is not PeelingMicrogameSO trainingSo)
            return;

        // Order matters. SpawnAlliedChampion reads TrainingEndHandler and _config.AllySpeed, so
        // the timer and settings must be set up before champion spawning.
        SetupTimerForTraining(trainingSo);
        ConfigureTrainingSettings(trainingSo);
        SetupChampionSpawning(trainingSo);
        _trainingDuration = trainingSo.TrainingDefinition.trainingDuration;
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        if (trainingParentSo is not PeelingMicrogameSurvivalSO survivalSo)
            return;

        SetupTimerForSurvival(survivalSo);
        ConfigureTrainingSettings(survivalSo);
        SetupChampionSpawning(survivalSo);
        // With no fixed length, int.MaxValue is what StartTimer and StartSpawner receive, so
        // duration never ends a survival run; lives do.
        _trainingDuration = int.MaxValue;
    }

    private void SetupTimerForTraining(PeelingMicrogameSO trainingSO)
    {
        _timer = gameObject.AddComponent<CountdownTimer>();
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
    }

    private void SetupTimerForSurvival(PeelingMicrogameSurvivalSO survivalSo)
    {
        _timer = gameObject.AddComponent<ChronometerTimer>();
        TrainingEndHandler = new LivesTrainingEndHandler(survivalSo.SurvivalDefinition.lives, this);
        // SetupMistakeHandler casts TrainingEndHandler to LivesTrainingEndHandler, so it must come
        // after the assignment above.
        SetupMistakeHandler();
    }

    private void SetupMistakeHandler()
    {
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(
            new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(new AudioResponse(1));
    }

    /// <summary>
    /// The timed asset stores plain numbers, which are wrapped here in
    /// FloatLogaritmic/IntLogaritmic.
    /// </summary>
    private void ConfigureTrainingSettings(PeelingMicrogameSO trainingSO)
    {
        _config = new PeelingTrainingConfig
        {
            PlayerHealPerSecond = new FloatLogaritmic(trainingSO.PlayerHealPerSecond),
            GoldPerBodyBlock = new IntLogaritmic(trainingSO.GoldPerBodyBlock),
            GoldPerAllyHit = new IntLogaritmic(trainingSO.GoldLostPerAllyHit),
            GoldPerAbilityShielded = new IntLogaritmic(trainingSO.GoldPerShield),
            ShiedlCooldown = new FloatLogaritmic(trainingSO.ShieldCooldown),
            HealingDelay = new FloatLogaritmic(trainingSO.HealingDelay),
            FlashCooldown = new FloatLogaritmic(trainingSO.FlashCooldown),
            ShieldDuration = new FloatLogaritmic(trainingSO.ShieldDuration),
            PlayerSpeed = new IntLogaritmic(trainingSO.PlayerSpeed),
            AllySpeed = new IntLogaritmic(trainingSO.AllySpeed),
        };
    }

    /// <summary>
    /// The survival overload wraps only the gold and heal values. The cooldown, duration and speed
    /// values are already progression objects on the asset and are used as they are.
    /// </summary>
    private void ConfigureTrainingSettings(PeelingMicrogameSurvivalSO survivalSO)
    {
        _config = new PeelingTrainingConfig
        {
            PlayerHealPerSecond = new FloatLogaritmic(survivalSO.PlayerHealPerSecond),
            GoldPerBodyBlock = new IntLogaritmic(survivalSO.GoldPerBodyBlock),
            GoldPerAllyHit = new IntLogaritmic(survivalSO.GoldLostPerAllyHit),
            GoldPerAbilityShielded = new IntLogaritmic(survivalSO.GoldPerShield),
            ShiedlCooldown = survivalSO.ShieldCooldown,
            HealingDelay = survivalSO.HealingDelay,
            FlashCooldown = survivalSO.FlashCooldown,
            ShieldDuration = survivalSO.ShieldDuration,
            PlayerSpeed = survivalSO.PlayerSpeed,
            AllySpeed = survivalSO.AllySpeed,
        };
    }

    private void SetupChampionSpawning(PeelingMicrogameSO trainingSO)
    {
        // The timed asset holds a plain WanderInLaneAIDefinition, which is wrapped in the
        // progressive type that SpawnAlliedChampion expects.
        WanderInLaneAIProgressiveDefinition definition =
            new WanderInLaneAIProgressiveDefinition(trainingSO.WanderInLaneAIDefinition);
        SpawnAlliedChampion(definition);
        _championSpawner.SetProperties(trainingSO.ChasingCastersSpawnDefinitions, null, null, null, null, null,
            _allyChampion);
        _championSpawner.SetMaxAliveEntities(trainingSO.ChasingCastersSpawnDefinitions.maxEntitiesAlive);
        // Each spawned caster that suicides is counted as an enemy not killed.
        _championSpawner.OnEntitySuicidedEvent += DidNotKillEnemy;
    }

    private void SetupChampionSpawning(PeelingMicrogameSurvivalSO survivalSO)
    {
        SpawnAlliedChampion(survivalSO.WanderInLaneAIDefinitions);
        _championSpawner.SetProperties(survivalSO.ChasingCastersSpawnDefinitions, null, null, null, null, null,
            _allyChampion);
        _championSpawner.SetMaxAliveEntities(survivalSO.ChasingCastersSpawnDefinitions.maxEntitiesAlive);
        _championSpawner.OnEntitySuicidedEvent += DidNotKillEnemy;
    }

    #endregion

    #region Training State Management

    protected override void UpdateStartState()
    {
        base.UpdateStartState();
        ProgressionTimer.StartProgression();
        // The player is moved to the lane start before the spawner is configured. ConfigSpawner
        // then registers the ally and player transforms as spawn-distance targets and starts
        // spawning.
        RepositionChampion();
        ConfigSpawner();
        _timer.StartTimer(_trainingDuration);
        cvv = TrainingState.Training;
        RemoveFogOfWar();

        OnTrainingStart?.Invoke();
    }

    protected override void UpdateTrainingState()
    {
        // Checked every frame while training. What counts as "final" depends on the handler chosen
        // at setup: the countdown timer or the remaining lives.
        if (TrainingEndHandler.CheckFinalTraining())
            cvv = TrainingState.End;
    }

    protected override void UpdateEndState()
    {
        // CleanupTraining sets cvv to None, so any later UpdateEndState call returns here and
        // cleanup and OnTrainingEnd run only once.
        if (cvv == TrainingState.None)
            return;

        CleanupTraining();
        OnTrainingEnd?.Invoke();
    }

    private void CleanupTraining()
    {
        cvv = TrainingState.None;
        // Disabling this component triggers OnDisable, which detaches OnAbilityShielded from the
        // shield tracker.
        enabled = false;
        _timer.StopTimer();
        _championSpawner.StopSpawner();
        _hudController.StopCountdown();
        // Results are written after the timer and spawner stop, so no further gold events change
        // the totals.
        ConfigureEndResults();
        DisableChampionInput();
    }

    #endregion

    #region Champion Setup

    protected override void InstantiateChampion()
    {
        // The base call creates _championPlayer, which every following step uses. The lane and
        // side set in SetupChampionBasics are read later by SetupChampionPath.
        base.InstantiateChampion();
        SetupChampionBasics();
        SetupChampionAbilities();
        SetupChampionShield();
        SetupChampionHealth();
        SetupChampionMovement();
        SetupChampionPath();
    }

    private void SetupChampionBasics()
    {
        _lane = Lane.Bot;
        _side = MapSide.Blue;
        _championPlayer.DisableAttacking();
        _championPlayer.LastHitHandler.OnKilledChampion += OnChampionKilled;
        // Any damage the player takes is counted as a body-blocked ability and pays
        // GoldPerBodyBlock.
        _championPlayer.OnActorTookDamage += OnAbilityBodyBlocked;
        _shieldTracker.AddActorToTracker(_championPlayer);
    }

    private void SetupChampionAbilities()
    {
        // Walks every AbilityType value except None and hooks hit/miss counters only onto
        // abilities whose flag is set in the champion's AimAbilities.
        foreach (AbilityType ability in Enum.GetValues(typeof(AbilityType)))
        {
            if (ability != AbilityType.None &&
                _championPlayer.ChampionDataSo.AimAbilities.HasFlag(ability))
            {
                BaseAbility instantiatedAbility = _championPlayer.SpellCasterManager.GetAbility(ability);
                instantiatedAbility.AddCallbackOnMissedAbility(OnAbilityMiss);
                instantiatedAbility.AddCallbackOnHitAbility(OnAbilityHit);
            }
        }
    }

    private void SetupChampionShield()
    {
        // AbilityE is treated as the shield ability. Its cooldown is set once from the current
        // value of the ShiedlCooldown progression.
        BaseAbility shieldAbility = _championPlayer.SpellCasterManager.GetAbility(AbilityType.AbilityE);
        shieldAbility.CasteableData.coolDown = _config.ShiedlCooldown.GetValue();

        // For each SpellShield buff on the ability, the hit count and current duration are fixed
        // now. A BuffDurationOverTimeModifier also receives the whole ShieldDuration progression,
        // not just one value.
        foreach (BuffEffect buffEffect in shieldAbility.Effects.OfType<BuffEffect>())
        {
            if (buffEffect.Buff is SpellShield shield)
            {
                shield.SetHitsToDestroy(SHIELD_HITS_TO_DESTROY);
                shield.SetDuration(_config.ShieldDuration.GetValue());
                _championPlayer.gameObject.AddComponent<BuffDurationOverTimeModifier>()
                    .SetParameters(_config.ShieldDuration, shield);
            }
        }
    }

    private void SetupChampionHealth()
    {
        _championPlayer.gameObject.AddComponent<HealthOverTimeModifier>()
            .SetParameters(_config.PlayerHealPerSecond.GetValue(), true, _config.HealingDelay);
        _championPlayer.gameObject.AddComponent<ChampionAutoReviver>()
            .Initialize(CHAMPION_REVIVE_TIME, true);
    }

    private void SetupChampionMovement()
    {
        BaseSummonerSpell flash = _championPlayer.SpellCasterManager.GetSummonerSpell(SpellType.Flash);
        // In survival, the flash cooldown is handed to a modifier along with its progression. In
        // timed training, it is set once to the current value.
        if (_isSurvival)
            _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>()
                .SetParameters(flash, _config.FlashCooldown);
        else
        {
            flash.CasteableData.coolDown = _config.FlashCooldown.GetValue();
        }

        _championPlayer.gameObject.AddComponent<MoveSpeedOverTimeModifier>()
            .SetParameters(_config.PlayerSpeed);
    }

    private void SetupChampionPath()
    {
        _allyPath = LanePathUtils.GetPathCompleteTerrain(_lane);
        // The trimmed path's second point anchors the player's start position and rotation, so the
        // trim must leave at least two points.
        _allyPath = LanePathUtils.GetPathRangeArroundCenter(_allyPath, ALLY_PATH_RANGE);
        LanePathUtils.GetInitialPositionAndRotation(ref _championPosition, ref _championRotation,
            _allyPath[1], _side, _lane);
    }

    #endregion

    #region HUD Setup

    protected override void InitializeHUD()
    {
        _hudController.SetChampionPlayer();
        // One call enables both gold and ally-shielded counters on the HUD.
        _hudController.SetParameters(ScoreType.Gold | ScoreType.AllyShielded);
        _hudController.SetTimer(_timer);
    }

    #endregion

    #region Core Systems Setup

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(_lane, MapSide.None, "Deep");
    }

    protected override void InitializeResultData()
    {
        _resultData = new ResultPeelingMicrogame();
        // The result header is filled from the currently selected training's title, level and
        // champion.
        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;
        _resultData.SaveChampionData(trainingData.championSO);
        _resultData.InitializeValues();
    }

    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.FULL_MAP);
    }

    #endregion

    #region Positioning Systems

    private void RepositionChampion()
    {
        _championPlayer.RePosition(_championPosition, _championRotation);
        CameraController.ResetCameraPosition();
    }

    private void SpawnAlliedChampion(WanderInLaneAIProgressiveDefinition definition)
    {
        ChampionSO aiChampion = ChampionManager.GetAiChampion(ALLY_CHAMPION_NAME);
        _allyChampion = ChampionFactory.CreateAlly(aiChampion, allySpawnPoint);
        SetupAllyChampionBehavior(definition);
        SetupAllyChampionHealth();
        SetupAllyChampionMovement();
    }

    private void SetupAllyChampionBehavior(WanderInLaneAIProgressiveDefinition definition)
    {
        _allyChampion.OnActorTookDamage += OnAllyHit;
        _shieldTracker.AddActorToTracker(_allyChampion);
        _allyChampion.gameObject.AddComponent<WanderInLaneAI>().Initialize(Lane.Bot, markerPrefab, definition);
    }

    private void SetupAllyChampionHealth()
    {
        // Only survival has a LivesTrainingEndHandler (and a MistakeHandler). There, ally health
        // is tied to lives through a mistake response. Timed training instead gives the ally a
        // RestoreHealthModifier.
        LivesTrainingEndHandler livesHandler = TrainingEndHandler as LivesTrainingEndHandler;
        if (livesHandler != null)
            MistakeHandler.AddResponse(
                new ChampionHealthPointsResponse(livesHandler, _allyChampion));
        else
            _allyChampion.gameObject.AddComponent<RestoreHealthModifier>();
    }

    private void SetupAllyChampionMovement()
    {
        _allyChampion.gameObject.AddComponent<MoveSpeedOverTimeModifier>()
            .SetParameters(_config.AllySpeed);
    }

    private void ConfigSpawner()
    {
        // Both actors become reference targets for spawn placement: the ally with -1 and the
        // player with SPAWN_DISTANCE_FROM_PLAYER.
        _spawnPositions.AddTarget(_allyChampion.gameObject.transform, -1);
        _spawnPositions.AddTarget(_championPlayer.gameObject.transform, SPAWN_DISTANCE_FROM_PLAYER);
        _championSpawner.StartSpawner(_trainingDuration);
    }

    #endregion

    #region Results Management

    private void ConfigureEndResults()
    {
        // TotalGold adds back what was lost, so it reports gross earnings. Example: 50 earned,
        // then two ally hits at 30 each, gives _currentGold = -10 and GoldLost = 60, so TotalGold
        // = 50.
        _resultData.ResultsGold.TotalGold = _currentGold + _resultData.ResultsGold.GoldLost;
        // When UseBrainSystem is set, results are not passed to SetResults here.
        if (!UseBrainSystem)
            SetResults(_resultData);
    }

    #endregion

    #region Event Callbacks

    private void OnAbilityMiss()
    {
        _resultData.ResultsAim.abilityMisses++;
    }

    private void OnAbilityHit()
    {
        _resultData.ResultsAim.abilityHits++;
    }

    private void OnChampionKilled(Actor actorKilled, int championsKilled)
    {
        // Every champion kill is counted as a ranged enemy kill and pays that actor's gold value.
        // No position is given, so no gold popup appears.
        _resultData.ResultsEnemyChampions.enemyRangedChampionsKilled++;
        UpdateGold(actorKilled.GetGoldValue());
    }

    private void DidNotKillEnemy()
    {
        _resultData.ResultsEnemyChampions.enemyRangedChampionsNotKilled++;
    }

    private void OnAbilityBodyBlocked(Actor actorBlocked)
    {
        _resultData.ResultProjectileBodyBlocked.AbilitiesBodyBlocked++;
        UpdateGold(_config.GoldPerBodyBlock.GetValue(), actorBlocked.gameObject.transform.position);
        UpdateShieldedHud();
    }

    private void OnAllyHit(Actor actorHit)
    {
        _resultData.ResultsPeelingAlly.HitsReceivedByAlly++;
        // The loss is recorded twice on purpose: once in GoldLost for the results, and once as a
        // negative UpdateGold for the live total.
        _resultData.ResultsGold.GoldLost += _config.GoldPerAllyHit.GetValue();
        UpdateGold(-_config.GoldPerAllyHit.GetValue(), _allyChampion.gameObject.transform.position);
        // Each ally hit is reported as a mistake. In survival, this feeds the life HUD, red-edge,
        // audio and ally health responses.
        TriggerMistakeEvent();
    }

    private void OnAbilityShielded(Actor actor)
    {
        _resultData.ResultsShielded.AbilityShielded++;
        // The gold popup appears at the ally's position, whichever actor the shield protected.
        UpdateGold(_config.GoldPerAbilityShielded.GetValue(), _allyChampion.gameObject.transform.position);
        UpdateShieldedHud();
    }

    #endregion

    #region Helper Methods

    private void UpdateGold(int amount, Vector3 positionToSpawnGold = default)
    {
        _currentGold += amount;
        _hudController.UpdateParameter(ScoreType.Gold, _currentGold.ToString());
        // Vector3 default is (0,0,0), so calls without a position skip the popup. A position
        // exactly at the world origin would skip it too.
        if (positionToSpawnGold != default)
            CanvasUIElementsSpawner.instance.InstantiateGold(amount, positionToSpawnGold);
        
    }

    private void UpdateShieldedHud()
    {
        // The HUD "ally shielded" figure sums shields and body blocks. For example, 4 shields plus
        // 3 blocks shows 7.
        int totalShielded = _resultData.ResultsShielded.AbilityShielded +
                            _resultData.ResultProjectileBodyBlocked.AbilitiesBodyBlocked;
        _hudController.UpdateParameter(ScoreType.AllyShielded, totalShielded.ToString());
    }

    #endregion

    /// <summary>
    /// Per-run values built from either asset type. The manager reads the gold and tuning fields
    /// through GetValue or passes them to over-time modifiers.
    /// </summary>
    private struct PeelingTrainingConfig
    {
        public FloatLogaritmic PlayerHealPerSecond;
        public WanderInLaneAIProgressiveDefinition WanderInLane;
        public IntLogaritmic GoldPerBodyBlock;
        public IntLogaritmic GoldPerAbilityShielded;
        public IntLogaritmic GoldPerAllyHit;
        public FloatLogaritmic ShiedlCooldown;
        public FloatLogaritmic HealingDelay;
        public FloatLogaritmic FlashCooldown;
        public FloatLogaritmic ShieldDuration;
        public IntLogaritmic PlayerSpeed;
        public IntLogaritmic AllySpeed;
    }
}
