/*
 * Runs a wave-based kiting drill in which the player champion fights spawned melee enemies in the
 * mid lane, either for a fixed number of waves or in an endless survival mode. A state field
 * drives Update: StartSerie starts the timers and the first wave, StartingWave waits for the HUD
 * countdown, Training is left to events, and EndSerie produces the results. Death events from
 * KitingMicrogameSpawner and the champion move the state to EndWave. Once the death animations
 * finish, CheckTrainingState either ends the series or resets the player and builds the next wave.
 * The spawner's Counter is the shared wave number, read for stat growth, for the HUD round display
 * and for the result.
 */
using UnityEngine;

/// <summary>
///  Class KitingMicrogameManager.
///  Controls the whole Kiting ChampionTraining.
/// </summary>
public class KitingMicrogameManager : MobaTrainingParent
{
    /// <summary>
    /// Phases of the state machine. EndWave and None have no Update handler, so in those phases
    /// only event callbacks move the state on.
    /// </summary>
    public enum TrainingState
    {
        None,
        StartSerie,
        StartingWave,
        Training,
        EndWave,
        EndSerie
    }

    [SerializeField] private KitingMicrogameSpawner _spawnerEnemy;
    /// <summary>
    /// Distance between the two small obstacles placed in InitializeObstacles, measured along the
    /// first obstacle's forward.
    /// </summary>
    [SerializeField] private float _distanceOfLane;

    private TrainingState _microgameState;
    private ChampionStatsDefinition _playerStats;
    private ChampionStatsDefinition _playerStatsIncrement;
    /// <summary>
    /// The non-survival setup ties all four curves to the spawner counter. The survival setup
    /// builds no health curve, so _playerHealth is only read on paths guarded against survival.
    /// </summary>
    private FloatLogaritmic _playerAttackSpeed;
    private IntLogaritmic _playerHealth;
    private IntLogaritmic _playerAttackDamage;
    private IntLogaritmic _playerSpeed;

    /// <summary>
    /// Hits the player lands on enemies during Training phases, summed across all waves and shown
    /// on the HUD as Attacks.
    /// </summary>
    private int _autoattacksDone;
    /// <summary>
    /// True when the increment definition changes some stat. Outside survival, the level-up popup
    /// depends on it.
    /// </summary>
    private bool _statsChange;

    private ResultKitingMicrogame _resultData = new ResultKitingMicrogame();

    #region GAMEPLAY METHODS
    protected override void Awake()
    {
        base.Awake();

        // Deactivates any IdleCounter found in the scene; if none exists, nothing is done.
        IdleCounter idleCounter = FindObjectOfType<IdleCounter>();
        if (idleCounter != null)
            idleCounter.Deactivate();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        AudioManager.instance.StopMusic();
    }

    protected override void Start()
    {
        base.Start();

        // Starting stats come straight from the curves. Health is skipped in survival, where no
        // health curve exists.
        _championPlayer.SetBaseAttackSpeed(_playerAttackSpeed.GetValue());
        _championPlayer.SetBaseAttackDamage(_playerAttackDamage.GetValue());
        _championPlayer.SetBaseMovementSpeed(_playerSpeed.GetValue());
        if (!EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
            _championPlayer.SetMaxHealth(_playerHealth.GetValue());
        // Puts the player at attack range from the first enemy spawn point before any wave exists.
        ResetChampionPosition();

        _microgameState = TrainingState.StartSerie;
    }

    protected override void Update()
    {
        switch (_microgameState)
        {
            case TrainingState.StartSerie:
                UpdateStartState();
                break;
            case TrainingState.StartingWave:
                UpdateStartingWaveState();
                break;
            case TrainingState.Training:
                UpdateTrainingState();
                break;
            case TrainingState.EndSerie:
                UpdateEndState();
                break;
        }
    }

    /// <summary>
    /// Nothing is polled during Training. Enemy hits, deaths and finished death animations arrive
    /// as events, and those events change the state.
    /// </summary>
    protected override void UpdateTrainingState()
    {

    }
    #endregion

    #region INITIALIZATION METHODS
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Expects a KitingMicrogameSO. The as cast gives null for any other type, and the next
        // line would then throw.
        KitingMicrogameSO kitingTrainingSo = trainingParentSo as KitingMicrogameSO;

        _trainingDuration = kitingTrainingSo.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        // Places the spawner and hooks its events before the end handler and stat curves read
        // _spawnerEnemy.Counter.
        InitializeSpawners();

        TrainingEndHandler = new CounterTrainingEndHandler(_spawnerEnemy.Counter, this);

        // The training duration is passed as the spawner's maximum wave, so it acts as the number
        // of waves and appears as the HUD round total.
        _spawnerEnemy.SetParameters(kitingTrainingSo.playerAndEnemyStatsDefinition, kitingTrainingSo.trainingDefinition.trainingDuration);

        _playerAttackSpeed = new FloatLogaritmic(kitingTrainingSo.playerAndEnemyStatsDefinition.playerStats.attackSpeed, _spawnerEnemy.Counter);
        _playerHealth = new IntLogaritmic(kitingTrainingSo.playerAndEnemyStatsDefinition.playerStats.health, _spawnerEnemy.Counter);
        _playerAttackDamage = new IntLogaritmic(kitingTrainingSo.playerAndEnemyStatsDefinition.playerStats.attackDamage, _spawnerEnemy.Counter);
        _playerSpeed = new IntLogaritmic(kitingTrainingSo.playerAndEnemyStatsDefinition.playerStats.speed, _spawnerEnemy.Counter);

        // Kept for SetNewPlayerStats, which adds this increment multiplied by the wave number at
        // every new wave.
        _playerStatsIncrement = kitingTrainingSo.playerAndEnemyStatsDefinition.playerStatsIncrement;
        _statsChange = _playerStatsIncrement.WillStatsChange();
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        KitingSurvivalSO kitingSurvivalSo = trainingParentSo as KitingSurvivalSO;
        
        // With an int.MaxValue duration, survival has no wave limit and finishes through the lives
        // end handler.
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        InitializeSpawners();

        TrainingEndHandler = new LivesTrainingEndHandler(kitingSurvivalSo.trainingDefinition.lives, this);

        // Each hit on the player becomes a mistake through TriggerMistakeEvent. These responses
        // react to it, and two of them share the lives handler.
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));

        // Survival enemies receive only health and speed curves; the spawner applies nothing else
        // to them in this mode.
        _spawnerEnemy.SetParameters(kitingSurvivalSo.enemyHealth, kitingSurvivalSo.enemySpeed);

        // Each curve is built from the survival definition and then cycled on the spawner counter.
        _playerAttackSpeed = new FloatLogaritmic(kitingSurvivalSo.playerAttackSpeed);
        _playerAttackSpeed.SetCycle(_spawnerEnemy.Counter);

        _playerAttackDamage = new IntLogaritmic(kitingSurvivalSo.playerAttackDamage);
        _playerAttackDamage.SetCycle(_spawnerEnemy.Counter);

        _playerSpeed = new IntLogaritmic(kitingSurvivalSo.playerSpeed);
        _playerSpeed.SetCycle(_spawnerEnemy.Counter);
    }
    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Input and abilities stay off until PlayWave enables input when the countdown ends.
        _championPlayer.DisableInput();
        _championPlayer.SpellCasterManager.DisableAllAbilities();
        _championPlayer.OnActorTookDamage += PlayerReceivedDamage;

        // In survival, the finished death animation ends the whole training at once. Otherwise a
        // death only ends the current wave, and CheckTrainingState decides what follows.
        if (_isSurvival)
            _championPlayer.OnActorFinishedDeadAnimation += () => UpdateEndState();
        else
        {
            _championPlayer.OnActorDead += PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
        }
    }
    protected override void InitializeResultData()
    {
        // Reads _championPlayer, so this requires the champion to be instantiated already.
        TrainingConfigData info = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(info.trainingTitle);
        _resultData.level = info.level;
        _resultData.SaveChampionData(info.championSO);

        _resultData.resultsAttacks.attackStatisticsCounter = new AttackStatisticsCounter(_championPlayer.AttackHandler);
        _resultData.resultsAttacks.attackDeviationCounter = new AttackDeviationCounter(_championPlayer.AttackDeviation);

        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Rounds | ScoreType.Attacks);

        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();

        // The round display starts at 1 and shows ∞ as the total in survival. CheckTrainingState
        // rewrites it at each new wave.
        string tMaxValue = _isSurvival ? "∞" : _spawnerEnemy.Counter.MaxValue.ToString();
        _hudController.UpdateParameter(ScoreType.Rounds, 1 + "/" + tMaxValue);
        if (!_isSurvival)
            _hudController.RemoveParameters(ScoreType.Timer);
    }
    #endregion
    #region SPAWNER METHODS

    private void InitializeSpawners()
    {
        // The mid-lane tier-1 turret position of _side, facing down the lane. InitializeObstacles
        // and ResetChampionPosition both read this transform.
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Tier1Turret, Lane.Mid, _side);
        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid, _side);

        _spawnerEnemy.OnActorTookDamage += EnemyTookDamage;
        _spawnerEnemy.OnActorDead += EnemyDead;
        _spawnerEnemy.OnActorDeadAnimationEnd += EnemyDeadAnimation;
    }

    protected override void InitializeEnvironment()
    {
        base.InitializeEnvironment();

        MicrogameEnvironmentSetter.Instance.DisableBushes();
    }
    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Line");

        // The first obstacle sits 9 units behind the spawner, against its facing. This requires
        // InitializeSpawners to have placed the spawner already.
        Vector3 obstaclePosition = _spawnerEnemy.transform.position - _spawnerEnemy.transform.forward * 9.0f;
        Quaternion obstacleRotation = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side));

        GameObject leftObstacle = MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", obstaclePosition, obstacleRotation);

        // The second obstacle goes _distanceOfLane further along the first one's forward and faces
        // the opposite side's lane direction.
        Vector3 rightObstaclePosition = obstaclePosition + leftObstacle.transform.forward * _distanceOfLane;
        Quaternion rightObstacleRotation = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite()));

        MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", rightObstaclePosition, rightObstacleRotation);
    }

    private void ResetChampionPosition()
    {
        float gameplayAttackRange = _championPlayer.GetGameplayAttackRange();
        Transform enemyTransform = _spawnerEnemy.GetFirstEnemyTransform();
        // The player stands exactly its gameplay attack range ahead of the first spawn point,
        // turned 180 degrees in yaw to face it. Example: spawn at the origin facing +z with range
        // 5 puts the player at (0,0,5) facing −z.
        Vector3 position = enemyTransform.position + enemyTransform.forward * gameplayAttackRange;
        Vector3 direction = enemyTransform.eulerAngles;
        direction.y += 180.0f;

        _championPlayer.RePosition(position, direction);
        CameraController.ResetCameraPosition();
    }
    #endregion
    private void ResetPlayer(bool allEnemiesDead)
    {
        ResetChampionPosition();

        // A player who ended the wave by dying is revived only after being moved back into place.
        if (_championPlayer.GetState() == ActorStates.Dead)
            _championPlayer.Revive();

        // When enemies clearing the wave ended it, EnemyDead removed the player death handlers, so
        // they are added back here. After a wave ended by the player dying they were never
        // removed, and adding them again would double them.
        if (allEnemiesDead)
        {
            _championPlayer.OnActorDead += PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
        }
    }

    #region TRAINING PARENT METHODS

    protected override void UpdateStartState()
    {
        // Runs on a single frame, because GenerateNewWave leaves the state at StartingWave.
        ProgressionTimer.StartProgression();
        _timer.StartTimer(int.MaxValue);

        _spawnerEnemy.StartUp();

        GenerateNewWave();

        TrainingParent.OnTrainingStart?.Invoke();
    }
    private void GenerateNewWave()
    {
        // The spawner advances Counter inside this call, so every step after it sees the new wave
        // number.
        _spawnerEnemy.GenerateNewWave();

        // Starts the HUD countdown that UpdateStartingWaveState polls until it reaches zero.
        _hudController.ShowCountdown(3, 1.5f, false);

        SetNewPlayerStats();
        DisableChampionInput();

        _microgameState = TrainingState.StartingWave;
    }
    private void SetNewPlayerStats()
    {
        int newPlayerAttackDamage = _playerAttackDamage.GetValue();
        float newPlayerAttackSpeed = _playerAttackSpeed.GetValue();
        int newPlayerSpeed = _playerSpeed.GetValue();
        if (!_isSurvival)
        {
            // Counter already holds this wave's number here, which is the number the HUD shows as
            // the round. Example: with a +5 attack damage increment, round 3 adds 15 to the curve
            // value.
            newPlayerAttackDamage += _playerStatsIncrement.attackDamage * _spawnerEnemy.Counter.Value;
            newPlayerAttackSpeed += _playerStatsIncrement.attackSpeed * _spawnerEnemy.Counter.Value;
            newPlayerSpeed += _playerStatsIncrement.speed * _spawnerEnemy.Counter.Value;
            _championPlayer.SetMaxHealth(_playerHealth.GetValue() + _playerStatsIncrement.health * _spawnerEnemy.Counter.Value);
        }

        _championPlayer.SetBaseAttackDamage(newPlayerAttackDamage);
        _championPlayer.SetBaseAttackSpeed(newPlayerAttackSpeed);
        _championPlayer.SetBaseMovementSpeed(newPlayerSpeed);

        // Outside survival, the popup is skipped when the increments change nothing. The
        // Counter.Value > 1 check keeps it off the first wave.
        if (!_statsChange && !_isSurvival)
            return;

        if(_spawnerEnemy.Counter.Value > 1)
            CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position, true);
    }

    private void UpdateStartingWaveState()
    {
        // Polled every frame during StartingWave; play begins on the first frame the countdown
        // reaches zero or below.
        if (_hudController.GetCurrentCountdownSeconds() <= 0)
            PlayWave();
    }
    private void PlayWave()
    {
        _hudController.StopCountdown();
        EnableChampionInput();

        _championPlayer.AttackHandler.ResetTimeLostCounter();

        _spawnerEnemy.PlayWave();

        // Training begins only after input is on and the enemies have been ordered to attack.
        _microgameState = TrainingState.Training;
    }
    protected override void UpdateEndState()
    {
        // EndTraining runs first so wavesSurvived and the timer are final before SetResults reads
        // the result data.
        EndTraining();
        SetResults(_resultData);
    }

    private void EndTraining()
    {
        _microgameState = TrainingState.None;
        // Disabling the component stops Update, so EndSerie is not handled again on later frames.
        enabled = false;

        DisableChampionInput();
        _hudController.StopCountdown();

        _spawnerEnemy.DestroyWaveActors();

        // A wave is counted when it is generated, so the wave in progress is excluded. Example:
        // ending during round 3 records 2.
        _resultData.resultsGeneral.wavesSurvived = _spawnerEnemy.Counter.Value - 1;

        _timer.StopTimer();
    }

    #endregion

    #region ENEMY SPAWNER METHODS
    private void EnemyTookDamage()
    {
        // Hits during the countdown or after a wave has ended are not counted.
        if (_microgameState != TrainingState.Training)
            return;

        _autoattacksDone++;
        _hudController.UpdateParameter(ScoreType.Attacks, _autoattacksDone.ToString());
    }

    private void PlayerReceivedDamage(Actor attacker)
    {
        // Every hit on the player is counted and raised as a mistake, whatever the current state.
        _resultData.resultsEnemyChampions.enemyAttacksReceived++;
        TriggerMistakeEvent();
    }

    private void EnemyDead()
    {
        if (_microgameState != TrainingState.Training)
            return;

        // Single enemy deaths do not end the wave. Once all are dead, the player death handlers
        // are removed so a player death during the enemy death animations cannot end the same wave
        // a second time.
        if (_spawnerEnemy.AllEnemiesDead())
        {
            _microgameState = TrainingState.EndWave;
            _championPlayer.OnActorDead -= PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation -= PlayerFinishedDeadAnimation;
            _championPlayer.ToIdle();
            DisableChampionInput();
        }
    }

    private void EnemyDeadAnimation()
    {
        // The spawner raises this event only after every enemy in the wave has finished its death
        // animation.
        CheckTrainingState(true);
    }

    private void CheckTrainingState(bool allEnemiesDead)
    {
        // Both callers reach this only after a wave has ended in EndWave; late callbacks in any
        // other state are ignored.
        if (_microgameState != TrainingState.EndWave)
            return;

        if (TrainingEndHandler.CheckFinalTraining())
        {
            _microgameState = TrainingState.EndSerie;
        }
        else
        {
            ResetPlayer(allEnemiesDead);
            GenerateNewWave();

            // GenerateNewWave has already advanced the counter, so Value is the round just
            // started.
            string tMaxValue = _isSurvival ? "∞" : _spawnerEnemy.Counter.MaxValue.ToString();
            _hudController.UpdateParameter(ScoreType.Rounds,
                (_spawnerEnemy.Counter.Value) + "/" + tMaxValue);
        }
    }
    #endregion
    #region PLAYER METHODS
    private void PlayerDead()
    {
        // Guarded like EnemyDead, so only the first event that ends a wave changes the state.
        if (_microgameState != TrainingState.Training)
            return;

        _microgameState = TrainingState.EndWave;
        _championPlayer.ToIdle();
        DisableChampionInput();
        // Stops the surviving enemies and detaches their handlers, so nothing else from this wave
        // reaches the manager.
        _spawnerEnemy.StopWave();
    }

    private void PlayerFinishedDeadAnimation()
    {
        CheckTrainingState(false);
    }
    #endregion

    public override void ResumeTraining()
    {
        Time.timeScale = 1;

        // Input returns only if the countdown has finished and a wave is being played. Otherwise
        // it stays off until PlayWave turns it on.
        if (_hudController.GetCurrentCountdownSeconds() <= 0 && _microgameState == TrainingState.Training)
            EnableChampionInput();
    }
}
