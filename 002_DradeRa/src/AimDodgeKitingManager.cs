/*
 * Runs a wave-based kiting drill. One enemy spawner, picked for the side opposite the player in
 * the mid lane, sends waves for the player to fight, while a dummy spawner adds targets whose
 * received abilities count as hits. Setup runs SetTrainingProperties or SetSurvivalProperties,
 * which bind the spawners and the end handler, then the champion, result and HUD initialisers.
 * Update drives a state machine: StartTraining opens wave one, StartingWave waits out a countdown
 * and Training plays the wave. Enemy or player death events move it to EndWave, where
 * ShouldEndTraining either ends the run or raises the champion's stats and starts the next wave.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class AimDodgeKitingManager : MobaTrainingParent
{
    /// <summary>
    /// InitializeSpawners indexes this by the side opposite the player: 0 when that side is Blue,
    /// otherwise 1, so both entries must be filled.
    /// </summary>
    [Tooltip("0 - Blue; 1 - Red")] public AimDodgeKitingSpawner[] spawners;

    private AimDodgeKitingSpawner _spawnerEnemy;
    
    [SerializeField] private Transform[] _barrierSpawnPoints;
    
    private bool _isLeftField;

    /// <summary>
    /// Starts at StartTraining so the first Update opens wave one. EndWave and None have no branch
    /// in Update, so while the state is in either of them only events move it on.
    /// </summary>
    private TrainingState _trainingState = TrainingState.StartTraining;

    private ResultAimDodgeKiting _resultData = new ResultAimDodgeKiting();

    public DummySpawner _dummySpawner;

    /// <summary>
    /// Champion stats for wave one. GenerateNewWave adds playerStatsIncrement to them once per
    /// earlier wave.
    /// </summary>
    private ChampionStatsDefinition playerStats;
    /// <summary>
    /// An additive step per wave, multiplied by the wave index rather than compounded.
    /// </summary>
    private ChampionStatsDefinition playerStatsIncrement;

    /// <summary>
    /// Distance from the first small obstacle to the second, measured along the first obstacle's
    /// forward axis in InitializeObstacles.
    /// </summary>
    [SerializeField]
    private float _distanceOfLane;

    /// <summary>
    /// Count of waves generated so far. GenerateNewWave reads it before incrementing it, so wave
    /// one uses index 0 and gets the base stats.
    /// </summary>
    private int _currentWave;

    public enum TrainingState
    {
        None,
        StartTraining,
        StartingWave,
        Training,
        EndWave,
        EndTraining
    }

    protected override void Awake()
    {
        base.Awake();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Champion);
        FindObjectOfType<IdleCounter>()?.Deactivate();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    /// <summary>
    /// Normal mode: the run ends through a counter on the enemy spawner instead of lives.
    /// InitializeSpawners must run before the end handler and SetParameters below, because both
    /// read _spawnerEnemy.
    /// </summary>
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var aimDodgeKitingSO = trainingParentSo as AimDodgeKitingSO;
        _trainingDuration = aimDodgeKitingSO.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        playerStats = aimDodgeKitingSO.playerAndEnemyStatsDefinition.playerStats;
        playerStatsIncrement
            = aimDodgeKitingSO.playerAndEnemyStatsDefinition.playerStatsIncrement;

        SetDummySpawner(aimDodgeKitingSO.dummyDefinition);

        InitializeSpawners();

        TrainingEndHandler
            = new CounterTrainingEndHandler(_spawnerEnemy.Counter, this);

        _spawnerEnemy.SetParameters(_trainingDuration,
                                    aimDodgeKitingSO.playerAndEnemyStatsDefinition);
    }

    /// <summary>
    /// Survival mode: the training and enemy durations are int.MaxValue, so lost lives end the run.
    /// Each mistake goes through the MistakeHandler responses (lives text, red screen edge, sound
    /// and player health), all bound to the same LivesTrainingEndHandler.
    /// </summary>
    protected override void SetSurvivalProperties(
                                TrainingParentSO trainingParentSo)
    {
        var aimDodgeKitingSO = trainingParentSo as AimDodgeKitingSurvivalSO;
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        playerStats = aimDodgeKitingSO.kitingDefinition.playerStats;
        playerStatsIncrement = aimDodgeKitingSO.kitingDefinition.playerStatsIncrement;

        SetDummySpawner(aimDodgeKitingSO.dummyDefinition);

        InitializeSpawners();

        TrainingEndHandler
            = new LivesTrainingEndHandler(aimDodgeKitingSO.trainingDefinition.lives,
                                        this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(
            new LifeHudTextResponse(_hudController,
                                    TrainingEndHandler
                                    as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(
            new AudioResponse(1));
        MistakeHandler.AddResponse(
            new PlayerHealthPointsResponse(TrainingEndHandler
                                            as LivesTrainingEndHandler));

        _spawnerEnemy.SetParameters(int.MaxValue,
                                    aimDodgeKitingSO.kitingDefinition);
    }

    /// <summary>
    /// A DummyDefinition is applied as it is. Any other definition is cast with as to
    /// DummyProgressionDefinition, which gives null for other subtypes.
    /// </summary>
    private void SetDummySpawner(DummyDefinitionBase dummyDefinition)
    {
        if (dummyDefinition is DummyDefinition def)
            _dummySpawner.SetProperties(def);
        else
            _dummySpawner
                .SetProperties(dummyDefinition as DummyProgressionDefinition);

        // A dummy that kills itself counts as a player mistake.
        _dummySpawner.OnEntitySuicidedEvent += TriggerMistakeEvent;

        // Each dummy is hooked as it spawns. Every ability it receives raises abilityHits and the
        // AbilitiesHit HUD value, whatever the training state.
        _dummySpawner.OnSpawnEntity += dummy =>
        {
            dummy.OnActorReceivedAbility += fxs =>
            {
                _resultData.resultsAim.abilityHits++;
                _hudController.UpdateParameter(ScoreType.AbilitiesHit,
                                _resultData.resultsAim.abilityHits.ToString());
            };
        };
    }

    /// <summary>
    /// Input stays off here; GenerateNewWave keeps it off, and PlayWave turns it on after the
    /// countdown. Abilities are disabled and Flash gets a 15 second cooldown. Missed casts and
    /// attacks flagged as not optimized both become mistakes.
    /// </summary>
    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        
        _championPlayer.DisableInput();

        if (_championPlayer.TryGetComponent(out SpellCasterManager spellCasterManager))
        {
            spellCasterManager.DisableAllAbilities();
            spellCasterManager.AddCallbackOnMiss(TriggerMistakeEvent);
            spellCasterManager.GetSummonerSpell(SpellType.Flash).CasteableData.coolDown = 15;
        }

        // These are wave-one stats; GenerateNewWave applies them again with the wave increment
        // added.
        _championPlayer.SetBaseAttackSpeed(playerStats.attackSpeed);
        _championPlayer.SetMaxHealth(playerStats.health);
        _championPlayer.SetBaseAttackDamage(playerStats.attackDamage);
        _championPlayer.SetBaseMovementSpeed(playerStats.speed);
        // EnemyDead removes these two handlers and ShouldEndTraining adds them back. Subscribing
        // them anywhere else would make them fire twice.
        _championPlayer.OnActorDead += PlayerDead;
        _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;

        _championPlayer.AttackDeviation.OnAttackNotOptimized += TriggerMistakeEvent;
        
        // Needs _spawnerEnemy to hold an enemy already, because the position comes from its first
        // enemy transform.
        ResetChampionPosition();
    }

    /// <summary>
    /// The attack counters wrap the champion's AttackDeviation and AttackHandler, so
    /// _championPlayer must already be set. EnemieTookDamage later reads TotalAttacksOptimized from
    /// them.
    /// </summary>
    protected override void InitializeResultData()
    {
        TrainingConfigData configurationBinaryData
            = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle
            = new TrainingTitle(configurationBinaryData.trainingTitle);
        _resultData.level = configurationBinaryData.level;
        _resultData.SaveChampionData(configurationBinaryData.championSO);

        _resultData.InitializeValues();

        _resultData.ResultsAttacks.attackDeviationCounter
            = new AttackDeviationCounter(_championPlayer.AttackDeviation);
        _resultData.ResultsAttacks.attackStatisticsCounter
            = new AttackStatisticsCounter(_championPlayer.AttackHandler);
    }

    /// <summary>
    /// Chooses which scores the HUD shows and starts each at "0". The timer it shows is the
    /// ChronometerTimer created during setup.
    /// </summary>
    protected override void InitializeHUD()
    {
        FindObjectOfType<IdleCounter>()?.Deactivate();
        _hudController
        .SetParameters(ScoreType.Error
                       | ScoreType.Dodges
                       | ScoreType.AbilitiesHit
                       | ScoreType.Attacks);
        _hudController.SetTimer(_timer);
        _hudController.UpdateParameter(ScoreType.Dodges, "0");
        _hudController.UpdateParameter(ScoreType.Error, "0");
        _hudController.UpdateParameter(ScoreType.Attacks, "0");
        _hudController.UpdateParameter(ScoreType.AbilitiesHit, "0");
        _hudController.SetChampionPlayer();
    }

    /// <summary>
    /// Places the enemy spawner at the opposite side's mid-lane tier 1 turret, facing down the mid
    /// lane, then wires its events. Example: a player on Red gets the Blue spawner at index 0.
    /// </summary>
    private void InitializeSpawners()
    {
        _spawnerEnemy = spawners[_side.Opposite() == MapSide.Blue ? 0 : 1];
        _spawnerEnemy.transform.position
            = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition
                                                          .Tier1Turret,
                                                      Lane.Mid,
                                                      _side.Opposite());
        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid,
                                                                         _side
                                                                             .Opposite());

        _spawnerEnemy.OnActorSpawned += AddBanshee;
        _spawnerEnemy.OnActorTookDamage += EnemieTookDamage;
        _spawnerEnemy.OnActorDead += EnemyDead;
        _spawnerEnemy.OnActorDeadAnimationEnd += EnemyDeadAnimation;
    }

    /// <summary>
    /// Every spawned enemy gets a SpellShield buff tagged "Training".
    /// </summary>
    private void AddBanshee(Actor enemy)
    {
        enemy.BuffManager.ApplyBuff("SpellShield", "Training");
    }

    /// <summary>
    /// Places a mid-lane line, then two small obstacles turned to the enemy's lane direction. The
    /// first sits 9 units behind the enemy spawner and the second _distanceOfLane further along the
    /// first one's forward axis. Example: with the spawner at the origin facing +z and
    /// _distanceOfLane 12, the first lands at (0,0,-9) and, if its forward is +z, the second at
    /// (0,0,3).
    /// </summary>
    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Line");

        Vector3 fieldPositionEnemy = _spawnerEnemy.transform.position - _spawnerEnemy.transform.forward * 9;

        Quaternion rotationEnemy = Quaternion
            .LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite()));

        GameObject obstacle = MobaMapObstaclesManager
            .InstantiateObstacle("ObstacleSmall",
                fieldPositionEnemy,
                rotationEnemy);

        var fieldPositionPlayer = fieldPositionEnemy + obstacle.transform.forward * _distanceOfLane;

        var rotationPlayer = Quaternion
            .LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite()));

        MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", fieldPositionPlayer, rotationPlayer);
    }

    /// <summary>
    /// Puts the champion one attack range in front of the first enemy, turned 180 degrees about Y
    /// so it faces that enemy. Example: with the enemy at the origin facing +z and a range of 5,
    /// the champion goes to (0,0,5) facing -z. The camera is reset afterwards.
    /// </summary>
    private void ResetChampionPosition()
    {
        float range = _championPlayer.GetGameplayAttackRange();

        Transform enemyTransform = _spawnerEnemy.GetFirstEnemyTransform();

        Vector3 newPosition = enemyTransform.position + enemyTransform.forward * range;

        Vector3 rotation = enemyTransform.eulerAngles;
        rotation.y += 180;

        _championPlayer.RePosition(newPosition, rotation);

        CameraController.ResetCameraPosition();
    }

    protected override void Update()
    {
        switch (_trainingState)
        {
            case TrainingState.StartTraining:
                UpdateStartState();
                break;
            case TrainingState.StartingWave:
                UpdateStartingWaveState();
                break;
            case TrainingState.Training:
                UpdateTrainingState();
                break;
            case TrainingState.EndTraining:
                UpdateEndState();
                break;
        }
    }

    /// <summary>
    /// Runs only once, because GenerateNewWave moves the state to StartingWave. The chronometer
    /// counts up with no practical limit.
    /// </summary>
    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        _timer.StartTimer(int.MaxValue);
        _spawnerEnemy.StartUp();
        GenerateNewWave();

        OnTrainingStart?.Invoke();
    }

    /// <summary>
    /// Stats grow linearly with the wave index, read before it is incremented. Example: base attack
    /// speed 0.6 with increment 0.1 gives 0.6 on wave one, 0.7 on wave two and 0.8 on wave three.
    /// The level-up effect shows from wave two onward.
    /// </summary>
    private void GenerateNewWave()
    {
        _spawnerEnemy.GenerateNewWave();

        _hudController.ShowCountdown(3, 1);

        _championPlayer.SetBaseAttackSpeed(playerStats.attackSpeed + playerStatsIncrement.attackSpeed * _currentWave);
        _championPlayer.SetMaxHealth(playerStats.health + playerStatsIncrement.health * _currentWave);
        _championPlayer.SetBaseAttackDamage(playerStats.attackDamage + playerStatsIncrement.attackDamage * _currentWave);
        _championPlayer.SetBaseMovementSpeed(playerStats.speed + playerStatsIncrement.speed * _currentWave);

        if (_currentWave > 0)
            CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position);

        _currentWave++;

        // Input stays off until the countdown ends and PlayWave runs.
        DisableChampionInput();
        _trainingState = TrainingState.StartingWave;
    }

    /// <summary>
    /// Polled every frame during StartingWave. Once the HUD countdown reaches zero, the countdown
    /// is stopped and the wave starts.
    /// </summary>
    private void UpdateStartingWaveState()
    {
        if (_hudController.GetCurrentCountdownSeconds() <= 0)
        {
            _hudController.StopCountdown();

            PlayWave();
        }
    }

    /// <summary>
    /// Turns input and the champion's collider back on (EnemyDead and PlayerDead turn the collider
    /// off), restarts the dummy spawner with no time limit and releases the enemy wave.
    /// </summary>
    private void PlayWave()
    {
        EnableChampionInput();

        _dummySpawner.Reset();
        _dummySpawner.StartSpawner(float.MaxValue);
        _spawnerEnemy.PlayWave();

        _championPlayer.GetComponent<CapsuleCollider>().enabled = true;

        _trainingState = TrainingState.Training;
    }

    /// <summary>
    /// Only the lives handler is polled each frame. The counter handler used in normal mode is
    /// checked in ShouldEndTraining after each wave.
    /// </summary>
    protected override void UpdateTrainingState()
    {
        if (TrainingEndHandler is LivesTrainingEndHandler && TrainingEndHandler.CheckFinalTraining())
        {
            _trainingState = TrainingState.EndTraining;
        }
    }

    /// <summary>
    /// Setting None and disabling the component make this run only once before the results are
    /// handed over.
    /// </summary>
    protected override void UpdateEndState()
    {
        _trainingState = TrainingState.None;
        enabled = false;
        DisableChampionInput();
        _hudController.StopCountdown();
        _spawnerEnemy.DestroyWaveActors();

        SetResults(_resultData);
        _timer.StopTimer();
    }

    /// <summary>
    /// Damage dealt outside Training does not refresh the Attacks value.
    /// </summary>
    private void EnemieTookDamage()
    {
        if (_trainingState == TrainingState.Training)
        {
            _hudController
            .UpdateParameter(ScoreType.Attacks, _resultData
                                                .ResultsAttacks
                                                .attackStatisticsCounter
                                                .TotalAttacksOptimized
                                                .ToString());
        }
    }

    /// <summary>
    /// Every enemy death pauses the dummy spawner and turns off the champion collider. The wave
    /// ends only when that death was the last one during Training; the player death handlers are
    /// then dropped, so a player death during the change-over is not counted as a failure.
    /// </summary>
    private void EnemyDead()
    {
        _dummySpawner.PauseSpawner();
        _championPlayer.GetComponent<CapsuleCollider>().enabled = false;

        if (_trainingState == TrainingState.Training && _spawnerEnemy.AllEnemiesDead())
        {
            _trainingState = TrainingState.EndWave;

            _championPlayer.OnActorDead -= PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation -= PlayerFinishedDeadAnimation;
            _championPlayer.ToIdle();
            DisableChampionInput();
        }
    }

    /// <summary>
    /// Continues with true, so ShouldEndTraining adds back the player death handlers that EnemyDead
    /// removed.
    /// </summary>
    private void EnemyDeadAnimation()
    {
        ShouldEndTraining(true);
    }

    /// <summary>
    /// Acts only in EndWave. If the end handler reports the run is over, the next Update finishes
    /// it; otherwise it moves the champion, revives it if dead and starts the next wave.
    /// ifEnemyAnimation is false on the player-death path, where the handlers were never removed,
    /// so adding them again would double them.
    /// </summary>
    private void ShouldEndTraining(bool ifEnemyAnimation)
    {
        if (_trainingState == TrainingState.EndWave)
        {
            if (TrainingEndHandler.CheckFinalTraining())
            {
                _trainingState = TrainingState.EndTraining;
            }
            else
            {
                ResetChampionPosition();
                if (_championPlayer.GetState() == ActorStates.Dead)
                    _championPlayer.Revive();

                if (ifEnemyAnimation)
                {
                    _championPlayer.OnActorDead += PlayerDead;
                    _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
                }
                
                GenerateNewWave();
            }
        }
    }

    /// <summary>
    /// A player death ends the current wave as a failure. The failures count rises without a HUD
    /// update and the enemy wave stops, then PlayerFinishedDeadAnimation continues to
    /// ShouldEndTraining.
    /// </summary>
    private void PlayerDead()
    {
        IncreaseFailures();

        _trainingState = TrainingState.EndWave;
        _championPlayer.ToIdle();
        DisableChampionInput();
        _dummySpawner.PauseSpawner();
        _championPlayer.GetComponent<CapsuleCollider>().enabled = false;
        _spawnerEnemy.StopWave();
    }

    private void IncreaseFailures()
    {
        _resultData.resultsGeneral.failures++;
    }

    /// <summary>
    /// Counts a failure, shows the total as Error and raises a mistake.
    /// </summary>
    private void PlayerNotDodged()
    {
        _resultData.resultsGeneral.failures++;
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());

        TriggerMistakeEvent();
    }

    private void PlayerDodged()
    {
        _resultData.resultsDodge.abilitiesDodged++;
        _hudController.UpdateParameter(ScoreType.Dodges, _resultData.resultsDodge.abilitiesDodged.ToString());
    }

    private void PlayerFinishedDeadAnimation()
    {
        ShouldEndTraining(false);
    }

    /// <summary>
    /// Restores normal time. Input returns only when no countdown is running and a wave is in play,
    /// so a resume during the countdown leaves PlayWave to enable it.
    /// </summary>
    public override void ResumeTraining()
    {
        Time.timeScale = 1f;

        if (_hudController.GetCurrentCountdownSeconds() <= 0 && _trainingState == TrainingState.Training)
            EnableChampionInput();
    }
}
