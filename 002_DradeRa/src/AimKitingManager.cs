/*
 * Runs an aim-and-kiting drill as a per-frame state machine. A start step builds the first wave, a
 * countdown hands control to the player, and waves repeat until an end handler says the series is
 * over; then the results are submitted. Setup comes from either a timed or a survival definition
 * asset, and the survival path adds a lives-based end handler plus mistake responses. Leaving a
 * wave is driven by callbacks rather than Update: an enemy or player death sets EndWave, and the
 * matching death-animation callback either ends the series or resets the champion and starts the
 * next wave. The enemy spawner's wave counter drives player stat scaling and, in timed mode, the
 * end condition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AimKitingManager : MobaTrainingParent
{
    [SerializeField] private AimKitingSpawner _spawnerEnemy;
    [SerializeField] private DummySpawner _dummySpawner;
    public enum TrainingState
    {
        None,
        StartSerie,
        StartingWave,
        Training,
        EndWave,
        EndSerie,
    }
    /// <summary>
    /// Moved onto the champion's position every Training frame.
    /// </summary>
    public GameObject _dummySpawnerObject;

    /// <summary>
    /// Starts at StartSerie so the first Update builds the opening wave; the end step sets None,
    /// which no Update case handles.
    /// </summary>
    private TrainingState _trainingState = TrainingState.StartSerie;

    private ResultAimKiting _resultData = new ResultAimKiting();

    private ChampionStatsDefinition playerStats;
    private ChampionStatsDefinition playerStatsIncrement;

    /// <summary>
    /// Counts player deaths, aim-ability misses and dummy suicides, and is shown as the HUD error
    /// value.
    /// </summary>
    private int _failures = 0;

    [SerializeField] private float _distanceOfLane;

    protected override void Awake()
    {
        base.Awake();
        // The null-conditional call skips deactivation when the scene has no IdleCounter.
        FindObjectOfType<IdleCounter>()?.Deactivate();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Champion);
    }

    private void AddBanshee(Actor enemy)
    {
        // Every enemy the wave spawner creates gets this buff, through the OnActorSpawned
        // subscription made in InitializeSpawners.
        enemy.BuffManager.ApplyBuff("SpellShield", "Training");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void Start()
    {
        base.Start();
        // Only survival runs count the player's death as a mistake; both modes still handle it
        // through PlayerDead.
        if (EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
            MobaTrainingParent.GetChampionPlayer().OnActorDead += TriggerMistakeEvent;
    }

    protected override void Update()
    {
        // EndWave does nothing here, because leaving it is driven by the death-animation callbacks
        // that call IfEndSerieOrNot.
        switch (_trainingState)
        {
            case TrainingState.StartSerie:
                // UpdateStartState moves the state on through GenerateNewWave, so it runs for one
                // frame only.
                UpdateStartState();
                break;
    
            case TrainingState.StartingWave:
                UpdateStartingWaveState();
                break;
    
            case TrainingState.Training:
                UpdateTrainingState();
                _dummySpawnerObject.transform.position = _championPlayer.transform.position;
                break;
    
            case TrainingState.EndWave:
                break;
            case TrainingState.EndSerie:
                UpdateEndState();
                break;
            default: break;
        }
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        AimKitingSO aimKitingSo = trainingParentSo as AimKitingSO;
        _trainingDuration = aimKitingSo.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        playerStats = aimKitingSo.playerAndEnemyStatsDefinition.playerStats;
        playerStatsIncrement = aimKitingSo.playerAndEnemyStatsDefinition.playerStatsIncrement;
        InitializeSpawners();
        SetDummySpawner(aimKitingSo.dummyDefinition);
        // The end handler keeps the spawner's Counter object, and SetParameters then resets that
        // same counter with the training duration as the wave cap.
        TrainingEndHandler = new CounterTrainingEndHandler(_spawnerEnemy.Counter,this);
        _spawnerEnemy.SetParameters(aimKitingSo.trainingDefinition.trainingDuration,aimKitingSo.playerAndEnemyStatsDefinition);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        AimKitingSurvivalSO aimKitingSo = trainingParentSo as AimKitingSurvivalSO;
        // Survival has no time or wave cap: the duration and the spawner's wave limit are both the
        // maximum int, so only the lives handler can end the run.
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        playerStats = aimKitingSo.PlayerAndEnemyStatsDefinition.playerStats;
        playerStatsIncrement = aimKitingSo.PlayerAndEnemyStatsDefinition.playerStatsIncrement;
        InitializeSpawners();
        SetDummySpawner(aimKitingSo.dummyDefinition);
        TrainingEndHandler = new LivesTrainingEndHandler(aimKitingSo.trainingDefinition.lives,this);
        // Mistakes raised through TriggerMistakeEvent go to the responses added below. Two of them
        // take the end handler cast to LivesTrainingEndHandler, which holds because it was created
        // that way just above.
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse( (LivesTrainingEndHandler)TrainingEndHandler));
        _spawnerEnemy.SetParameters(Int32.MaxValue,aimKitingSo.PlayerAndEnemyStatsDefinition);
    }

    private void SetDummySpawner(DummyDefinitionBase dummyDefinition)
    {
        // Any definition that is not a DummyDefinition is cast to DummyProgressionDefinition.
        if (dummyDefinition is DummyDefinition)
        {
            _dummySpawner.SetProperties((DummyDefinition)dummyDefinition);
        }
        else
        {
            _dummySpawner.SetProperties((DummyProgressionDefinition)dummyDefinition);
        }
        // A dummy suicide counts both as a failure and as a mistake.
        _dummySpawner.OnEntitySuicidedEvent += IncreaseFailures;
        _dummySpawner.OnEntitySuicidedEvent += TriggerMistakeEvent;

        // Each spawned dummy gets its own handler, so every ability it receives adds one hit and
        // refreshes the HUD counter.
        _dummySpawner.OnSpawnEntity += dummy =>
        {
            dummy.OnActorReceivedAbility += (List<IEffect> fxs) =>
            {
                _resultData.resultsAim.abilityHits ++;
                _hudController.UpdateParameter(ScoreType.AbilitiesHit, _resultData.resultsAim.abilityHits.ToString());
            };
        };
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Input stays off until the first countdown ends; PlayWave turns it back on.
        _championPlayer.DisableInput();
        if (_championPlayer.TryGetComponent<SpellCasterManager>(out var spellCasterManager))
        {
            AbilityType aimAbilityType = _championPlayer.ChampionDataSo.AimAbilities;
            // Only the champion's aim abilities stay usable, and a miss with them raises a mistake
            // here and a failure further down.
            spellCasterManager.DisableAllAbilitiesExcept(aimAbilityType);
            spellCasterManager.AddCallbackOnMiss(TriggerMistakeEvent);
        }

        // Base stats apply here, and GenerateNewWave overwrites them with scaled values on each
        // wave.
        _championPlayer.SetBaseAttackSpeed(playerStats.attackSpeed);
        _championPlayer.SetMaxHealth(playerStats.health);
        _championPlayer.SetBaseAttackDamage(playerStats.attackDamage);
        _championPlayer.SetBaseMovementSpeed(playerStats.speed);
        // Both subscriptions are removed in EnemyDead once the wave's enemies are dead, and
        // re-added in IfEndSerieOrNot.
        _championPlayer.OnActorDead += PlayerDead;
        _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
        _championPlayer.AttackDeviation.OnAttackNotOptimized += TriggerMistakeEvent;
        spellCasterManager.AddCallbackOnMiss(IncreaseFailures);
        // Places the champion relative to the spawner's first enemy slot.
        ResetChampionPosition();
    }

    protected override void InitializeResultData()
    {
        // Reads the champion's AttackDeviation and AttackHandler, so _championPlayer must already
        // exist.
        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;
        _resultData.SaveChampionData(trainingConfigData.championSO);
        _resultData.ResultsAttacks.attackDeviationCounter = new AttackDeviationCounter(_championPlayer.AttackDeviation);
        _resultData.ResultsAttacks.attackStatisticsCounter = new AttackStatisticsCounter(_championPlayer.AttackHandler);
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        // Only errors, ability hits and attacks are shown, each starting at zero.
        _hudController.SetParameters(ScoreType.Error | ScoreType.AbilitiesHit | ScoreType.Attacks);
        _hudController.SetTimer(_timer);
        _hudController.UpdateParameter(ScoreType.AbilitiesHit, "0");
        _hudController.UpdateParameter(ScoreType.Error, "0");
        _hudController.UpdateParameter(ScoreType.Attacks, "0");
        _hudController.SetChampionPlayer();
    }

    private void InitializeSpawners()
    {
        // The spawner sits at the mid-lane tier-1 turret position on the player's side, facing
        // down the mid lane; the enemy slots, obstacles and champion position are all placed
        // relative to it.
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Tier1Turret,
            Lane.Mid, _side);
        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid, _side);
        // OnActorSpawned is added with +=, while the other three callbacks are assigned, which
        // replaces any earlier handler.
        _spawnerEnemy.OnActorSpawned += AddBanshee;
        _spawnerEnemy.OnActorTookDamage = EnemyTookDamage;
        _spawnerEnemy.OnActorDead = EnemyDead;
        _spawnerEnemy.OnActorDeadAnimationEnd = EnemyDeadAnimation;
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Line");
        // The first small obstacle goes 9 units behind the spawner, against its forward direction.
        // The second goes _distanceOfLane further along the first obstacle's forward and faces the
        // opposite side's lane direction.
        Vector3 topRoundPosition = _spawnerEnemy.transform.position - _spawnerEnemy.transform.forward * 9;
        Quaternion roundRotation = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side));
        GameObject roundObjectTop = MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", topRoundPosition, roundRotation);
        Vector3 botRoundPosition = topRoundPosition + roundObjectTop.transform.forward * _distanceOfLane;
        Quaternion roundRotation2 = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite()));
        MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", botRoundPosition, roundRotation2);
    }

    private void ResetChampionPosition()
    {
        // Puts the champion one attack range in front of enemy slot 0, turned 180 degrees to face
        // it. For example, a slot at (0,0,0) facing +z with range 5 gives position (0,0,5) and the
        // slot's yaw plus 180.
        float range = _championPlayer.GetGameplayAttackRange();
        Transform enemyTransform = _spawnerEnemy.GetFirstEnemyTransform();
        Vector3 dirPosition = enemyTransform.position + enemyTransform.forward * range;
        Vector3 dirRotation = enemyTransform.eulerAngles;
        dirRotation.y += 180;
        _championPlayer.RePosition(dirPosition, dirRotation);
        CameraController.ResetCameraPosition();
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        // The timer runs with no practical limit, so the end of training is decided by the end
        // handler rather than the timer.
        _timer.StartTimer(Int32.MaxValue);
        _spawnerEnemy.StartUp();
        // Switches the state to StartingWave, which is why this start step runs once.
        GenerateNewWave();
        OnTrainingStart?.Invoke();
    }

    private void GenerateNewWave()
    {
        // The spawner advances its Counter first, so the stats below scale with the new counter
        // value. For example, attackDamage 60 with increment 5 and a counter of 2 gives 70. The
        // level-up marker shows whenever that value is above zero.
        _spawnerEnemy.GenerateNewWave();
        _hudController.ShowCountdown(3);
        _championPlayer.SetBaseAttackSpeed(playerStats.attackSpeed + (playerStatsIncrement.attackSpeed * _spawnerEnemy.Counter.Value));
        _championPlayer.SetMaxHealth(playerStats.health + (playerStatsIncrement.health * _spawnerEnemy.Counter.Value));
        _championPlayer.SetBaseAttackDamage(playerStats.attackDamage + (playerStatsIncrement.attackDamage * _spawnerEnemy.Counter.Value));
        _championPlayer.SetBaseMovementSpeed(playerStats.speed + (playerStatsIncrement.speed * _spawnerEnemy.Counter.Value));

        if (_spawnerEnemy.Counter.Value > 0)
        {
            CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position);
        }
        
        DisableChampionInput();
        _trainingState = TrainingState.StartingWave;
    }

    private void UpdateStartingWaveState()
    {
        // Polled every frame; once the 3-second countdown reaches zero, play starts and the state
        // moves to Training.
        if (_hudController.GetCurrentCountdownSeconds() <= 0)
        {
            _hudController.StopCountdown();
            PlayWave();
        }
    }

    private void PlayWave()
    {
        EnableChampionInput();
        // The dummy spawner is reset and restarted on each wave, while EnemyDead and PlayerDead
        // pause it.
        _dummySpawner.Reset();
        _dummySpawner.StartSpawner();
        _spawnerEnemy.PlayWave();
        _trainingState = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Only the lives handler is checked every frame; the counter handler is checked between
        // waves in IfEndSerieOrNot.
        if (TrainingEndHandler is LivesTrainingEndHandler && TrainingEndHandler.CheckFinalTraining())
        {
            _trainingState = TrainingState.EndSerie;
        }
    }

    protected override void UpdateEndState()
    {
        // Setting None and disabling the component stops Update, so this end step runs once.
        _trainingState = TrainingState.None;
        enabled = false;
        DisableChampionInput();
        _hudController.StopCountdown();
        _spawnerEnemy.DestroyWaveActors();
        SetResults(_resultData);
        _timer.StopTimer();
    }

    private void EnemyTookDamage()
    {
        // The HUD attack count shows the optimized-attack total from the result counter and is
        // refreshed each time an enemy takes damage.
        _hudController.UpdateParameter(ScoreType.Attacks, _resultData.ResultsAttacks.attackStatisticsCounter.TotalAttacksOptimized.ToString());
    }

    private void EnemyDead()
    {
        // Any enemy death pauses the dummy spawner, but the wave ends only when the spawner
        // reports all enemies dead.
        _dummySpawner.PauseSpawner();
        if (_spawnerEnemy.AllEnemiesDead())
        {
            _trainingState = TrainingState.EndWave;
            // The player death handlers are removed so a player death before the next wave is not
            // counted; IfEndSerieOrNot re-adds them on the enemy path.
            _championPlayer.OnActorDead -= PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation -= PlayerFinishedDeadAnimation;
            _championPlayer.ToIdle();
            DisableChampionInput();
        }
    }

    private void EnemyDeadAnimation()
    {
        IfEndSerieOrNot(true);
    }

    /// <summary>
    /// Called from both death-animation callbacks. The flag is true only on the enemy path, where
    /// EnemyDead removed the player death handlers, so they must be re-added. On the player path
    /// they were never removed, and adding them again would subscribe them twice.
    /// </summary>
    private void IfEndSerieOrNot(bool ifEnemyAnimation)
    {
        if (_trainingState == TrainingState.EndWave)
        {
            if (TrainingEndHandler.CheckFinalTraining())
            {
                _trainingState = TrainingState.EndSerie;
            }
            else
            {
                ResetChampionPosition();
                // After a player death, the champion is revived before the next wave is built.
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
    /// Stops the current wave but not the series; PlayerFinishedDeadAnimation later decides whether
    /// to end it or start a new wave.
    /// </summary>
    private void PlayerDead()
    {
        IncreaseFailures();
        _trainingState = TrainingState.EndWave;
        _championPlayer.ToIdle();
        DisableChampionInput();
        _dummySpawner.PauseSpawner();
        _spawnerEnemy.StopWave();
    }

    private void IncreaseFailures()
    {
        _failures++;
        _hudController.UpdateParameter(ScoreType.Error, _failures.ToString());
    }

    private void PlayerFinishedDeadAnimation()
    {
        IfEndSerieOrNot(false);
    }

    public override void ResumeTraining()
    {
        // Input returns only during active play. Resuming during the countdown or between waves
        // leaves it off, because PlayWave turns it back on when a wave starts.
        Time.timeScale = 1;
        if (_hudController.GetCurrentCountdownSeconds() <= 0 && _trainingState == TrainingState.Training)
        {
            EnableChampionInput();
        }
    }
}
