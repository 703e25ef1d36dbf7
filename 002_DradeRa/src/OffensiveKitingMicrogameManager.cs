/*
 * Runs a kiting drill: the enemy spawns in the top lane ahead of the player's tier-1 turret and
 * flees, and the player must kill it before it reaches its destination. Update dispatches on
 * _microgameState, which advances StartSerie → StartingWave (countdown) → Training → EndWave →
 * either a new wave or EndSerie. In EndWave the manager is driven by spawner and champion
 * callbacks and a one-second restart timer, which all lead to CheckTrainingState. Standard mode
 * ends when the spawner's wave counter finishes, and survival mode ends when lives run out. The
 * per-wave champion stats come from wrappers bound to that counter.
 */
using UnityEngine;

public class OffensiveKitingMicrogameManager : MobaTrainingParent
{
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
    /// Countdown length in seconds before each wave, passed to the HUD together with the
    /// multiplier.
    /// </summary>
    private const int COUNTDOWN_TIME = 3;
    private const float COUNTDOWN_TIME_MULTIPLIER = 1.5f;
    /// <summary>
    /// Both distances are in game units and go through EasingUtil.EspaceLolToUni before they are
    /// used as world offsets.
    /// </summary>
    private const int ENEMY_DISTANCE_TO_TOWER = 700;
    private const int OBSTACLE_DISTANCE_TO_TOWER = 500;

    [SerializeField] private OffensiveKitingMicrogameSpawner _spawnerEnemy;
    [SerializeField] private Transform _enemyTower;

    /// <summary>
    /// None marks a finished run and makes UpdateEndState return at once.
    /// </summary>
    private TrainingState _microgameState;

    private ChampionStatsDefinition _playerStats;
    private ChampionStatsDefinition _playerStatsIncrement;
    private FloatLogaritmic _playerAttackSpeed;
    private IntLogaritmic _playerHealth;
    private IntLogaritmic _playerAttackDamage;
    private IntLogaritmic _playerSpeed;
    private IntLogaritmic _towerRange;

    /// <summary>
    /// After a failed round it adds a RESTART_ROUND_TIME (1 s) pause before the next wave is
    /// checked.
    /// </summary>
    private CountdownTimerFloat _restartRoundTimer;
    private const float RESTART_ROUND_TIME = 1f;
    private int _attacksDealt;
    /// <summary>
    /// Cleared in PlayWave, so the flee trigger in UpdateTrainingState fires once per wave.
    /// </summary>
    private bool _triggeredFirstInputEvent;

    /// <summary>
    /// Cleared in Awake, so subscriptions left on this static delegate by an earlier manager do not
    /// carry over.
    /// </summary>
    public static Delegates.VoidVoidDelegate OnWaveStart;
    /// <summary>
    /// True when the per-wave increments change any stat; in standard mode it gates the level-up
    /// popup.
    /// </summary>
    private bool _statsChange;

    private ResultOffensiveKitingMicrogame _resultData = new ResultOffensiveKitingMicrogame();

    protected override void Awake()
    {
        base.Awake();

        IdleCounter idleCounter = FindObjectOfType<IdleCounter>();
        idleCounter?.Deactivate();

        OnWaveStart = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void Start()
    {
        base.Start();

        // The stat wrappers used below are assigned in SetTrainingProperties or
        // SetSurvivalProperties and must already be set here.
        _restartRoundTimer = gameObject.AddComponent<CountdownTimerFloat>();

        _championPlayer.SetBaseAttackSpeed(_playerAttackSpeed.GetValue());
        _championPlayer.SetBaseAttackDamage(_playerAttackDamage.GetValue());
        _championPlayer.SetBaseMovementSpeed(_playerSpeed.GetValue());
        // Survival never assigns _playerHealth, so max health is only set in standard mode.
        if (!EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
        {
            _championPlayer.SetMaxHealth(_playerHealth.GetValue());
        }
        // Every hit the player takes restores full health, so enemy damage never wears the player
        // down.
        GetChampionPlayer().OnActorTookDamage += AttackReceived;

        _microgameState = TrainingState.StartSerie;
    }

    protected override void Update()
    {
        // EndWave and None have no case on purpose, because progress in those states comes only
        // from callbacks.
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

    protected override void UpdateTrainingState()
    {
        if(!_triggeredFirstInputEvent)
        {
            // The player's first action or movement in a wave is taken as the cue to switch the
            // enemy's flee AI from idle to evading.
            if (_championPlayer.GetState() != ActorStates.None ||
                _championPlayer.GetMovementState() != ActorMovementStates.Idle)
            {
                _spawnerEnemy.GetEnemy().GetComponent<FleeWhenPlayerInputAI>().onIdleToEvadeConditionEvent.Trigger();
                _triggeredFirstInputEvent = true;
            }
        }
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        OffensiveKitingMicrogameSO offensiveKitingMicrogameData = trainingParentSo as OffensiveKitingMicrogameSO;

        _trainingDuration = offensiveKitingMicrogameData.trainingDefinition.trainingDuration;

        _timer = gameObject.AddComponent<ChronometerTimer>();

        InitializeSpawner();

        // In standard mode, whether the run is finished is decided by the spawner's wave counter.
        TrainingEndHandler = new CounterTrainingEndHandler(_spawnerEnemy.Counter, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));

        _spawnerEnemy.SetParameters(offensiveKitingMicrogameData.statsDefinition, _enemyTower,
            EasingUtil.EspaceLolToUni(offensiveKitingMicrogameData.towerRange),
            offensiveKitingMicrogameData.trainingDefinition.trainingDuration);
        // InitializeSpawner has already set OnActorDeadAnimationEnd to EnemyDeadAnimation, and
        // EndRound is added after it. When the death animation ends, EnemyDeadAnimation runs
        // first, and EndRound then returns because the state is no longer Training.
        _spawnerEnemy.OnActorTookDamage += AttackDealt;
        _spawnerEnemy.OnActorReachedDestination += EndRound;
        _spawnerEnemy.OnActorDeadAnimationEnd += EndRound;

        // Each stat wrapper is bound to the spawner's counter, and GenerateNewWave reads them
        // again for every wave.
        _towerRange = new IntLogaritmic(offensiveKitingMicrogameData.towerRange, _spawnerEnemy.Counter);

        _playerAttackSpeed = new FloatLogaritmic(offensiveKitingMicrogameData.statsDefinition.playerStats.attackSpeed,
            _spawnerEnemy.Counter);
        _playerHealth = new IntLogaritmic(offensiveKitingMicrogameData.statsDefinition.playerStats.health,
            _spawnerEnemy.Counter);
        _playerAttackDamage = new IntLogaritmic(offensiveKitingMicrogameData.statsDefinition.playerStats.attackDamage,
            _spawnerEnemy.Counter);
        _playerSpeed = new IntLogaritmic(offensiveKitingMicrogameData.statsDefinition.playerStats.speed,
            _spawnerEnemy.Counter);
        _playerStatsIncrement = offensiveKitingMicrogameData.statsDefinition.playerStatsIncrement;
        _statsChange = _playerStatsIncrement.WillStatsChange();
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        OffensiveKitingMicrogameSurvivalSO offensiveKitingMicrogameData = trainingParentSo as OffensiveKitingMicrogameSurvivalSO;

        // Survival has no fixed duration, and the run ends through the lives handler instead.
        _trainingDuration = int.MaxValue;

        _timer = gameObject.AddComponent<ChronometerTimer>();

        InitializeSpawner();

        TrainingEndHandler = new LivesTrainingEndHandler(offensiveKitingMicrogameData.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        // These casts hold because TrainingEndHandler was set to a LivesTrainingEndHandler just
        // above.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));

        _spawnerEnemy.SetParameters(offensiveKitingMicrogameData.enemyHealth,offensiveKitingMicrogameData.enemySpeed, _enemyTower,
            EasingUtil.EspaceLolToUni(offensiveKitingMicrogameData.towerRange.GetValue()));
        _spawnerEnemy.OnActorTookDamage += AttackDealt;
        _spawnerEnemy.OnActorReachedDestination += EndRound;
        _spawnerEnemy.OnActorDeadAnimationEnd += EndRound;

        // Survival wrappers come from the SO and are bound to the counter afterwards with
        // SetCycle, not through the constructor.
        _towerRange = new IntLogaritmic(offensiveKitingMicrogameData.towerRange);
        _towerRange.SetCycle(_spawnerEnemy.Counter);

        _playerAttackSpeed = new FloatLogaritmic(offensiveKitingMicrogameData.playerAttackSpeed);
        _playerAttackSpeed.SetCycle(_spawnerEnemy.Counter);
        _playerAttackDamage = new IntLogaritmic(offensiveKitingMicrogameData.playerAttackDamage);
        _playerAttackDamage.SetCycle(_spawnerEnemy.Counter);
        _playerSpeed = new IntLogaritmic(offensiveKitingMicrogameData.playerSpeed);
        _playerSpeed.SetCycle(_spawnerEnemy.Counter);
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();
        // Input stays off until the first countdown ends, and abilities are disabled both through
        // the manager and by turning the component off.
        _championPlayer.DisableInput();
        _championPlayer.SpellCasterManager.DisableAllAbilities();
        if(_championPlayer.TryGetComponent(out SpellCasterManager spellCasterManager))
            spellCasterManager.enabled = false;
        // In survival, the end of the player's death animation finishes the whole run. In standard
        // mode, a death only ends the current wave through PlayerDead and
        // PlayerFinishedDeadAnimation.
        if(_isSurvival)
            _championPlayer.OnActorFinishedDeadAnimation += UpdateEndState;
        else
        {
            _championPlayer.OnActorDead += PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
        }
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();

        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;
        _resultData.SaveChampionData(trainingConfigData.championSO);

        // The counters wrap the champion's attack handler and attack deviation so the results can
        // read them after the run.
        _resultData.resultsKiting.attackStatisticsCounter = new AttackStatisticsCounter(_championPlayer.AttackHandler);
        _resultData.resultsKiting.attackDeviationCounter = new AttackDeviationCounter(_championPlayer.AttackDeviation);

        _resultData.InitializeValues();
    }

    private void AttackReceived(Actor attacker)
    {
        _championPlayer.ResetHealth();
    }

    /// <summary>
    /// Hits that land during the countdown or after a wave has ended are not counted.
    /// </summary>
    private void AttackDealt()
    {
        if (_microgameState == TrainingState.Training)
        {
            _attacksDealt++;
            _hudController.UpdateParameter(ScoreType.Attacks, _attacksDealt.ToString());
        }
    }

    protected override void InitializeHUD()
    {
        IdleCounter idleCounter = FindObjectOfType<IdleCounter>();
        idleCounter?.Deactivate();

        _hudController.SetParameters(ScoreType.Rounds | ScoreType.Attacks);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
        // The round display starts at "1/" followed by the counter's maximum in standard mode, or
        // "∞" in survival.
        _hudController.UpdateParameter(ScoreType.Rounds, 1 + "/" + (_isSurvival ? "∞" : _spawnerEnemy.Counter.MaxValue.ToString()));

        if (!_isSurvival)
        {
            // The timer is removed from the HUD in standard mode, so only survival shows elapsed
            // time.
            _hudController.RemoveParameters(ScoreType.Timer);
        }
    }

    private void InitializeSpawner()
    {
        // The spawner is placed EspaceLolToUni(700) past the player's top tier-1 turret along the
        // lane direction, and it faces back along the lane.
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Tier1Turret,
            Lane.Top, _side) + LanePathUtils.GetLaneDirection(Lane.Top, _side) *
            EasingUtil.EspaceLolToUni(ENEMY_DISTANCE_TO_TOWER);

        _spawnerEnemy.transform.forward = -LanePathUtils.GetLaneDirection(Lane.Top, _side);

        // Plain assignment drops any earlier handlers. This must run before the += subscriptions
        // made after InitializeSpawner returns.
        _spawnerEnemy.OnActorDead = EnemyDead;
        _spawnerEnemy.OnActorDeadAnimationEnd = EnemyDeadAnimation;
    }

    protected override void InitializeEnvironment()
    {
        base.InitializeEnvironment();
        MicrogameEnvironmentSetter.Instance.DisableBushes();
    }

    protected override void InitializeObstacles()
    {
        _enemyTower.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Tier1Turret, Lane.Top,
            _side.Opposite());
        _enemyTower.forward = LanePathUtils.GetLaneDirection(Lane.Top, _side.Opposite());

        RangeDisplay towerRangeDisplay = _enemyTower.gameObject.AddComponent<RangeDisplay>();
        towerRangeDisplay.SetColor(ResourcesFactory.Get<AttackRangeDisplayConfig>("AttackRangeDisplayConfig")
            .insideRangeColor);
        // The drawn ring uses the tower-range wrapper's current value, converted to world units.
        towerRangeDisplay.SetRange(new RangeDisplayFloat(EasingUtil.EspaceLolToUni(_towerRange.GetValue())));
        towerRangeDisplay.SetVisible(true);

        MobaMapObstaclesManager.InstantiateObstacle(Lane.Top, MapSide.None, "");

        // Two obstacles are placed EspaceLolToUni(500) behind each tier-1 turret along that
        // turret's lane direction, facing down the lane: one behind the enemy tower and one behind
        // the player's turret.
        Vector3 obstaclePosition = _enemyTower.position - _enemyTower.forward *
            EasingUtil.EspaceLolToUni(OBSTACLE_DISTANCE_TO_TOWER);
        Quaternion obstacleRotation = Quaternion.LookRotation(_enemyTower.forward);

        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", obstaclePosition, obstacleRotation);

        obstaclePosition = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Tier1Turret, Lane.Top,
            _side) - LanePathUtils.GetLaneDirection(Lane.Top, _side) * EasingUtil.EspaceLolToUni(OBSTACLE_DISTANCE_TO_TOWER);
        obstacleRotation = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Top, _side));

        MobaMapObstaclesManager.InstantiateObstacle("Obstacle", obstaclePosition, obstacleRotation);
    }

    private void ResetChampionPosition()
    {
        // The player is placed at attack range plus the enemy's gameplay radius, converted to
        // world units. For example, a range of 125 and a radius of 65 give 190 units before
        // conversion, which puts the enemy just inside attack reach.
        float attackDistance = EasingUtil.EspaceLolToUni(_championPlayer.GetAttackRange() +
            _spawnerEnemy.GetEnemy().ChampionDataSo.CollisionsData.GameplayRadius);

        Transform spawnTransform = _spawnerEnemy.transform;
        Vector3 championPosition = spawnTransform.position + spawnTransform.forward * attackDistance;
        Vector3 championRotation = spawnTransform.eulerAngles;
        // Turning the spawner's yaw by 180 makes the champion face the spawn point.
        championRotation.y += 180;

        _championPlayer.RePosition(championPosition, championRotation);
        CameraController.ResetCameraPosition();
    }

    private void ResetPlayer(bool allEnemiesDead)
    {
        if (_championPlayer.GetState() == ActorStates.Dead)
        {
            _championPlayer.Revive();
        }

        // EnemyDead and EndRound unsubscribe the death handlers, so they are added back here.
        // After a player death (false) the handlers were never removed, and adding them again
        // would run them twice.
        if(allEnemiesDead)
        {
            _championPlayer.OnActorDead += PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
        }
    }

    /// <summary>
    /// This runs only once, because GenerateNewWave moves the state to StartingWave.
    /// </summary>
    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        _timer.StartTimer(int.MaxValue);
        _spawnerEnemy.StartUp();

        _hudController.gameObject.SetActive(true);

        GenerateNewWave();

        TrainingParent.OnTrainingStart?.Invoke();
    }

    private void GenerateNewWave()
    {
        _spawnerEnemy.GenerateNewWave();
        _hudController.ShowCountdown(COUNTDOWN_TIME, COUNTDOWN_TIME_MULTIPLIER, false);
        // The display shows the current wave over the total, for example "3/10", or "3/∞" in
        // survival.
        _hudController.UpdateParameter(ScoreType.Rounds, _spawnerEnemy.Counter.Value + "/" +
                                                         (_isSurvival ? "∞" : _spawnerEnemy.Counter.MaxValue.ToString()));

        if (!EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
        {
            // In standard mode each stat is the wrapper value plus the increment times the wave
            // number. For example, with a health value of 500, an increment of 20 and wave 3, max
            // health is 500 + 20·3 = 560.
            _championPlayer.SetMaxHealth(_playerHealth.GetValue() + _playerStatsIncrement.health * (_spawnerEnemy.Counter.Value));
            _championPlayer.SetBaseAttackDamage(
                _playerAttackDamage.GetValue() + _playerStatsIncrement.attackDamage * (_spawnerEnemy.Counter.Value));
            _championPlayer.SetBaseAttackSpeed(
                _playerAttackSpeed.GetValue() + _playerStatsIncrement.attackSpeed * (_spawnerEnemy.Counter.Value));
            _championPlayer.SetBaseMovementSpeed(_playerSpeed.GetValue() + _playerStatsIncrement.speed * (_spawnerEnemy.Counter.Value));
            // The level-up popup appears from wave 2 on, and in standard mode only when an
            // increment actually changes something.
            if(_spawnerEnemy.Counter.Value > 1 && _statsChange)
                CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position, true);
        }
        else
        {
            _championPlayer.SetBaseAttackDamage(
                _playerAttackDamage.GetValue());
            _championPlayer.SetBaseAttackSpeed(
                _playerAttackSpeed.GetValue());
            _championPlayer.SetBaseMovementSpeed(_playerSpeed.GetValue());
            if(_spawnerEnemy.Counter.Value > 1)
                CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position, true);
        }


        // Repositioning and locking input come after the stat changes, so the player is frozen in
        // place for the countdown.
        ResetChampionPosition();
        DisableChampionInput();

        _microgameState = TrainingState.StartingWave;
    }

    private void UpdateStartingWaveState()
    {
        // When the HUD countdown reaches zero the wave starts and the state moves to Training.
        if (_hudController.GetCurrentCountdownSeconds() <= 0)
        {
            _hudController.StopCountdown();
            PlayWave();
        }
    }

    private void PlayWave()
    {
        EnableChampionInput();
        // The attack handler's time-lost counter starts fresh for each wave.
        _championPlayer.AttackHandler.ResetTimeLostCounter();
        _triggeredFirstInputEvent = false;

        _microgameState = TrainingState.Training;
    }

    protected override void UpdateEndState()
    {
        // This guard stops a second end call, because both the EndSerie state and the survival
        // death callback lead here.
        if (_microgameState == TrainingState.None)
            return;

        EndTraining();

        SetResults(_resultData);
    }

    private void EndTraining()
    {
        _microgameState = TrainingState.None;

        // Disabling the component stops Update, so the state machine does not run again after the
        // run ends.
        enabled = false;

        DisableChampionInput();
        _hudController.StopCountdown();
        _spawnerEnemy.DestroyEnemy();

        // totalWaves is set to the counter's maximum in both modes.
        _resultData.totalWaves = _spawnerEnemy.Counter.MaxValue;

        _timer.StopTimer();
    }

    private void EnemyDead()
    {
        if(_microgameState != TrainingState.Training)
            return;

        // The wave ends only when the spawner reports the enemy dead. The player's death handlers
        // are then removed so a later death cannot end the same wave again, and the next step
        // waits for the enemy's death animation.
        if (_spawnerEnemy.IsEnemyDead())
        {
            _microgameState = TrainingState.EndWave;

            _championPlayer.OnActorDead -= PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation -= PlayerFinishedDeadAnimation;

            _championPlayer.ToIdle();
            _resultData.resultsGeneral.wavesSurvived++;

            DisableChampionInput();
        }
    }

    private void EndRound()
    {
        if(_microgameState != TrainingState.Training)
            return;

        // Letting the enemy reach its destination (or any EndRound call during Training) counts as
        // a mistake, unlike a player death.
        TriggerMistakeEvent();

        _microgameState = TrainingState.EndWave;

        _championPlayer.OnActorDead -= PlayerDead;
        _championPlayer.OnActorFinishedDeadAnimation -= PlayerFinishedDeadAnimation;

        _championPlayer.ToIdle();
        DisableChampionInput();

        _restartRoundTimer.StartTimer(RESTART_ROUND_TIME);
        // The handler is added again on every failed round. The EndWave check in
        // CheckTrainingState makes only the first call per timer finish take effect, because that
        // call moves the state on.
        _restartRoundTimer.OnFinishTimer += EnemyDeadAnimation;
    }

    private void EnemyDeadAnimation()
    {
        CheckTrainingState(true);
    }

    private void CheckTrainingState(bool allEnemiesDead)
    {
        if(_microgameState != TrainingState.EndWave)
            return;

        // Ask the end handler whether the run is over; if so, the next Update call reaches
        // UpdateEndState.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            _microgameState = TrainingState.EndSerie;
        }
        else
        {
            ResetPlayer(allEnemiesDead);
            GenerateNewWave();
        }
    }

    /// <summary>
    /// A player death stops the wave without counting a mistake. The next step runs when the death
    /// animation ends, with allEnemiesDead false.
    /// </summary>
    private void PlayerDead()
    {
        if(_microgameState != TrainingState.Training)
            return;

        _microgameState = TrainingState.EndWave;

        _championPlayer.ToIdle();
        DisableChampionInput();
        _spawnerEnemy.StopWave();
    }

    private void PlayerFinishedDeadAnimation()
    {
        CheckTrainingState(false);
    }

    public override void ResumeTraining()
    {
        Time.timeScale = 1;

        // Input comes back only in the middle of a wave after the countdown; during the countdown
        // or between waves it stays locked.
        if (_hudController.GetCurrentCountdownSeconds() <= 0 && _microgameState == TrainingState.Training)
            EnableChampionInput();
    }
}
