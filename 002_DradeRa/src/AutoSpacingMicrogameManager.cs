/*
 * Runs an auto-spacing drill in which the player champion fights one spawned enemy per wave in the
 * mid lane, either for a counted number of waves or in a survival mode with lives. Update
 * dispatches on _microgameState. StartSerie starts the timer and spawner and creates a wave;
 * StartingWave waits for the HUD countdown; PlayWave then enables input and starts sampling
 * spacing. An enemy or player death moves the state to EndWave, and the matching death-animation
 * callback calls CheckTrainingState, which either ends the series or repositions the champion and
 * generates the next wave. Damage events add gold, combo and hit counts to _resultData.
 */
using System.Collections;
using UnityEngine;

public class AutoSpacingMicrogameManager : MobaTrainingParent
{
    public const int COUNTDOWN_TIME = 3;
    public const float COUNTDOWN_TIME_MULTIPLIER = 1.5f;

    /// <summary>
    /// EndWave has no Update branch; it holds until a death-animation callback calls
    /// CheckTrainingState.
    /// </summary>
    public enum TrainingState
    {
        None,
        StartSerie,
        StartingWave,
        Training,
        EndWave,
        EndSerie,
    }

    [SerializeField]
    private AutoSpacingMicrogameSpawner _spawnerEnemy;
    [SerializeField]
    private float _distanceFromObstacleToCenter;
    [SerializeField]
    private Color _closeToAutoAttackRangeColor;
    [SerializeField]
    private Transform _leftSide;
    [SerializeField]
    private Transform _rightSide;

    private int _closeToEnemyRangeDistance;
    private float _attackRangeDisplayAmount;
    private int _goldOnAttackDealt, _goldOnAttackReceived;
    private int _currentCombo;
    /// <summary>
    /// Distance beyond the enemy's range at which a spacing sample drops to zero.
    /// </summary>
    private float _optimizationMaxDistance;
    private TrainingState _microgameState;
    private ResultAutoSpacingMicrogame _resultData = new ResultAutoSpacingMicrogame();
    /// <summary>
    /// The current wave's range display, whose Enable is subscribed to OnWaveStart. It is kept so
    /// the next wave can unsubscribe it.
    /// </summary>
    private RangeDisplay _waveRangeDisplay;

    private ChampionStatsDefinition _playerStats;
    private FloatLogaritmic _playerAttackSpeed;
    private IntLogaritmic _playerHealth;
    private IntLogaritmic _playerAttackDamage;
    private IntLogaritmic _playerSpeed;

    protected override void Awake()
    {
        base.Awake();

        // Deactivate idle counter
        FindObjectOfType<IdleCounter>()?.Deactivate();
        // Drops any handlers attached so far, so OnWaveStart only carries the range displays that
        // GenerateNewWave adds.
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

        // These stat objects are created in SetTrainingProperties or SetSurvivalProperties, which
        // must run before Start.
        _championPlayer.SetBaseAttackSpeed(_playerAttackSpeed.GetValue());
        _championPlayer.SetBaseAttackDamage(_playerAttackDamage.GetValue());
        _championPlayer.SetBaseMovementSpeed(_playerSpeed.GetValue());

        // Survival never creates _playerHealth, so this guard also keeps it from being read.
        if (!EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey)) // Only overwrite max health if player isn't meant to be invincible
            _championPlayer.SetMaxHealth(_playerHealth.GetValue());

        ResetChampionPosition();

        GetChampionPlayer().OnActorTookDamage += AttackReceived;
        // The next Update runs UpdateStartState once, and GenerateNewWave then moves the state to
        // StartingWave.
        _microgameState = TrainingState.StartSerie;
    }

    protected override void Update()
    {
        // EndWave and None do nothing here, and base.Update is not called.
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
    /// Training-phase work happens in event handlers and in the optimization coroutine instead.
    /// </summary>
    protected override void UpdateTrainingState()
    {
    }

    #region TRAINING INITIALIZE
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var autoSpacingMicrogameSO = trainingParentSo as AutoSpacingMicrogameSO;
        _trainingDuration = autoSpacingMicrogameSO.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        _currentCombo = 0;
        // Converts the configured distance into Unity units.
        _optimizationMaxDistance = EasingUtil.EspaceLolToUni(autoSpacingMicrogameSO.autoSpacingDefinition.optimizationMaxDistance);
        InitializeSpawner();
        // The end of training is decided from the spawner's wave counter.
        TrainingEndHandler = new CounterTrainingEndHandler(_spawnerEnemy.Counter, this);

        _spawnerEnemy.SetParameters(
            autoSpacingMicrogameSO.statsDefinition,
            autoSpacingMicrogameSO.enemyAttackRange,
            BuildAIData(autoSpacingMicrogameSO.autoSpacingDefinition.enemyAIDefinition),
            autoSpacingMicrogameSO.trainingDefinition.trainingDuration
        );
        _spawnerEnemy.OnActorTookDamage += AttackDealt;

        // Each stat is a logarithmic progression built with the spawner's counter, and
        // GenerateNewWave reads it again each wave.
        _playerAttackSpeed = new FloatLogaritmic(autoSpacingMicrogameSO.statsDefinition.playerStats.attackSpeed, _spawnerEnemy.Counter);
        _playerHealth = new IntLogaritmic(autoSpacingMicrogameSO.statsDefinition.playerStats.health, _spawnerEnemy.Counter);
        _playerAttackDamage = new IntLogaritmic(autoSpacingMicrogameSO.statsDefinition.playerStats.attackDamage, _spawnerEnemy.Counter);
        _playerSpeed = new IntLogaritmic(autoSpacingMicrogameSO.statsDefinition.playerStats.speed, _spawnerEnemy.Counter);

        _closeToEnemyRangeDistance = autoSpacingMicrogameSO.closeToEnemyAttackRangeDistance;
        _goldOnAttackReceived = autoSpacingMicrogameSO.autoSpacingDefinition.goldFeedbackDefinition.goldOnMistake;
        _goldOnAttackDealt = autoSpacingMicrogameSO.autoSpacingDefinition.goldFeedbackDefinition.goldOnSuccess;
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var autoSpacingMicrogameSurvivalSo = trainingParentSo as AutoSpacingMicrogameSurvivalSO;
        // A duration of int.MaxValue removes the time limit, so survival ends only through lives.
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        InitializeSpawner();

        TrainingEndHandler = new LivesTrainingEndHandler(autoSpacingMicrogameSurvivalSo.trainingDefinition.lives, this);

        // In survival, mistakes drive these responses: the HUD lives text, a red screen edge,
        // audio and health points.
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.64f));
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));
        _optimizationMaxDistance = EasingUtil.EspaceLolToUni(autoSpacingMicrogameSurvivalSo.autoSpacingDefinition.optimizationMaxDistance);

        _spawnerEnemy.SetParameters(
            autoSpacingMicrogameSurvivalSo.enemyHealth,
            autoSpacingMicrogameSurvivalSo.enemySpeed,
            autoSpacingMicrogameSurvivalSo.enemyAttackRange,
            autoSpacingMicrogameSurvivalSo.enemyAttackSpeed,
            BuildAIData(autoSpacingMicrogameSurvivalSo.autoSpacingDefinition.enemyAIDefinition)
        );
        _spawnerEnemy.OnActorTookDamage += AttackDealt;

        // Survival builds the stats without health and binds the counter through SetCycle, leaving
        // _playerHealth unset.
        _playerAttackSpeed = new FloatLogaritmic(autoSpacingMicrogameSurvivalSo.playerAttackSpeed);
        _playerAttackSpeed.SetCycle(_spawnerEnemy.Counter);
        _playerAttackDamage = new IntLogaritmic(autoSpacingMicrogameSurvivalSo.playerAttackDamage);
        _playerAttackDamage.SetCycle(_spawnerEnemy.Counter);
        _playerSpeed = new IntLogaritmic(autoSpacingMicrogameSurvivalSo.playerSpeed);
        _playerSpeed.SetCycle(_spawnerEnemy.Counter);

        _goldOnAttackReceived = autoSpacingMicrogameSurvivalSo.autoSpacingDefinition.goldFeedbackDefinition.goldOnMistake;
        _goldOnAttackDealt = autoSpacingMicrogameSurvivalSo.autoSpacingDefinition.goldFeedbackDefinition.goldOnSuccess;
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Input and abilities start disabled and are enabled only when a wave plays.
        _championPlayer.DisableInput();
        _championPlayer.SpellCasterManager.DisableAllAbilities();

        if (_championPlayer.TryGetComponent(out SpellCasterManager spellCasterManager))
            spellCasterManager.enabled = false;

        // In survival, the end of the death animation ends training directly; in the other mode, a
        // death ends the wave and CheckTrainingState decides what follows.
        if (_isSurvival)
            _championPlayer.OnActorFinishedDeadAnimation += UpdateEndState;
        else
        {
            _championPlayer.OnActorDead += PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
        }

        // Each hit taken also raises a mistake event, in addition to the gold penalty in
        // AttackReceived.
        _championPlayer.OnActorTookDamage += PlayerReceivedDamage;
    }

    protected override void InitializeResultData()
    {
        var configData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(configData.trainingTitle);
        _resultData.level = configData.level;
        _resultData.SaveChampionData(configData.championSO);
        _resultData.InitializeValues();
    }
    #endregion

    private void AttackReceived(Actor attacker)
    {
        if (!EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey)) // Only refresh player health if he isn't meant to be invincible
            _championPlayer.ResetHealth();

        CanvasUIElementsSpawner.instance.InstantiateGold(_goldOnAttackReceived, _championPlayer.transform.position);
        _resultData.totalGold += _goldOnAttackReceived;
        _currentCombo = 0;
        // goldLost adds the absolute value, so it grows even if the configured mistake gold is
        // negative, while totalGold adds the value as is.
        _resultData.goldLost += Mathf.Abs(_goldOnAttackReceived);
        _resultData.attackReceived++;
        _hudController.UpdateParameter(ScoreType.Error, _resultData.attackReceived.ToString());
        _hudController.UpdateParameter(ScoreType.Gold, _resultData.totalGold.ToString());
    }

    private void AttackDealt()
    {
        CanvasUIElementsSpawner.instance.InstantiateGold(_goldOnAttackDealt, _championPlayer.transform.position);
        _resultData.totalGold += _goldOnAttackDealt;
        _currentCombo++;
        // maxCombo keeps the longest run of attacks dealt since the last attack received.
        _resultData.resultsGeneral.maxCombo = _currentCombo > _resultData.resultsGeneral.maxCombo ? _currentCombo : _resultData.resultsGeneral.maxCombo;
        _resultData.attackDealt++;
        _hudController.UpdateParameter(ScoreType.Gold, _resultData.totalGold.ToString());
        _hudController.UpdateParameter(ScoreType.Attacks, _resultData.attackDealt.ToString());
    }

    protected override void InitializeHUD()
    {
        //Deactivate idle counter
        FindObjectOfType<IdleCounter>()?.Deactivate();

        _hudController.SetParameters(ScoreType.Error | ScoreType.Rounds | ScoreType.Attacks | ScoreType.Gold);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
        // Shows wave 1 out of the spawner's maximum, or ∞ in survival.
        _hudController.UpdateParameter(ScoreType.Rounds, $"{1}/{(_isSurvival ? "∞" : _spawnerEnemy.Counter.MaxValue)}");

        // The timer is removed from the HUD outside survival.
        if (!_isSurvival)
            _hudController.RemoveParameters(ScoreType.Timer);
    }

    private void InitializeSpawner()
    {
        // Places the spawner 1000 game units from the lane centre along _side's lane direction,
        // facing along the opposite side's direction.
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Center, Lane.Mid)
            + LanePathUtils.GetLaneDirection(Lane.Mid, _side) * EasingUtil.EspaceLolToUni(1000);
        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite());
        // Assigned with = rather than +=, so these replace any earlier handlers.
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
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Line");

        // Puts one small obstacle on each side of the lane centre at
        // _distanceFromObstacleToCenter, each rotated to face along the other side's lane
        // direction.
        Vector3 newObstaclePosition = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Center, Lane.Mid)
            + LanePathUtils.GetLaneDirection(Lane.Mid, _side) * _distanceFromObstacleToCenter;
        Quaternion obstacleRot = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite()));
        MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", newObstaclePosition, obstacleRot);

        newObstaclePosition = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Center, Lane.Mid)
            + LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite()) * _distanceFromObstacleToCenter;
        obstacleRot = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side));
        MobaMapObstaclesManager.InstantiateObstacle("ObstacleSmall", newObstaclePosition, obstacleRot);
    }

    private void ResetChampionPosition()
    {
        float dist = EasingUtil.EspaceLolToUni(1000);
        Transform transform = _spawnerEnemy.transform;
        // The champion goes 1000 units ahead along the spawner's forward vector and is turned 180
        // degrees from the spawner's yaw.
        Vector3 pos = transform.position + transform.forward * dist;
        Vector3 r = transform.eulerAngles;
        r.y += 180;
        _championPlayer.RePosition(pos, r);
        CameraController.ResetCameraPosition();
    }

    private IEnumerator StartAutoSpacingOptimization()
    {
        // Sampling starts 2 seconds into the wave, repeats every 0.5 seconds and stops once the
        // state leaves Training.
        yield return new WaitForSeconds(2); // Start after 2 seconds
        while (_microgameState == TrainingState.Training)
        {
            ChampionController enemy = _spawnerEnemy.GetEnemy();
            Vector3 champDistanceToEnemy = (enemy.transform.position - _championPlayer.transform.position);
            float enemyRange = enemy.GetGameplayAttackRange() + _championPlayer.GetGameplayRadius();
            float distanceToEnemyRangeInUnits = champDistanceToEnemy.magnitude - enemyRange;
            // The fraction is 0 when the champion is within the enemy's attack range. Otherwise it
            // is the distance beyond range plus radius, divided by the maximum and clamped to
            // 0..1, and the sample is 1 minus that. Example: range 5, radius 1, distance 8,
            // maximum 4 gives (8 - 6) / 4 = 0.5, so the sample is 0.5. Between 5 and 6, the
            // negative value clamps to 0, so the sample is 1.
            float fraction = champDistanceToEnemy.magnitude <= enemy.GetGameplayAttackRange() ? 0 : Mathf.Clamp01(distanceToEnemyRangeInUnits / _optimizationMaxDistance);
            _resultData.UpdateOptimization(1 - fraction);
            yield return new WaitForSeconds(0.5f);
        }
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        // The chronometer is given an int.MaxValue limit.
        _timer.StartTimer(int.MaxValue);
        _spawnerEnemy.StartUp();
        _hudController.gameObject.SetActive(true);
        GenerateNewWave();
        OnTrainingStart?.Invoke();
    }

    private void GenerateNewWave()
    {
        _spawnerEnemy.GenerateNewWave();

        _hudController.ShowCountdown(COUNTDOWN_TIME, COUNTDOWN_TIME_MULTIPLIER);
        _hudController.UpdateParameter(ScoreType.Rounds, $"{_spawnerEnemy.Counter.Value}/{(_isSurvival ? "∞" : _spawnerEnemy.Counter.MaxValue)}");

        // In training mode, max health is reapplied each wave from the progression. In survival, a
        // level-up marker appears from the second wave on.
        if (EasingUtil.GetTaskMode(_resultData.trainingTitle.trainingKey) is TaskModes.TRAINING)
            _championPlayer.SetMaxHealth(_playerHealth.GetValue());
        else if (EasingUtil.GetTaskMode(_resultData.trainingTitle.trainingKey) is TaskModes.SURVIVAL &&
            _spawnerEnemy.Counter.Value > 1)
            CanvasUIElementsSpawner.instance.InstantiateLvlUp(_championPlayer.gameObject.transform.position);

        _championPlayer.SetBaseAttackDamage(_playerAttackDamage.GetValue());
        _championPlayer.SetBaseAttackSpeed(_playerAttackSpeed.GetValue());
        _championPlayer.SetBaseMovementSpeed(_playerSpeed.GetValue());

        DisableChampionInput();

        ChampionController enemy = _spawnerEnemy.GetEnemy();
        // Each wave adds a new RangeDisplay to its enemy and registers the close-range colour at
        // _closeToEnemyRangeDistance.
        RangeDisplay rangeDisplay = enemy.gameObject.AddComponent<RangeDisplay>();
        rangeDisplay.SetRange(new RangeDisplayActorAttack(enemy));

        WaterfallRangeDisplayColor colorSetter = new WaterfallRangeDisplayColor();
        colorSetter.Initialize(rangeDisplay, _championPlayer);
        colorSetter.AddWaterfall(_closeToEnemyRangeDistance, _closeToAutoAttackRangeColor);
        rangeDisplay.SetColorSetter(colorSetter);

        var rangeVisibilityType = new WaterfallRangeDisplayVisibility(rangeDisplay, enemy, _championPlayer, colorSetter);
        rangeDisplay.SetVisibilityType(rangeVisibilityType);

        // The display starts disabled; OnWaveStart enables it when the countdown ends.
        rangeDisplay.Disable();
        rangeDisplay.SetVisible(true);
        // Unsubscribes the previous wave's display, so only the current enemy's display reacts to
        // OnWaveStart.
        if (_waveRangeDisplay is not null)
            OnWaveStart -= _waveRangeDisplay.Enable;
        _waveRangeDisplay = rangeDisplay;
        OnWaveStart += rangeDisplay.Enable;

        _microgameState = TrainingState.StartingWave;
    }

    private void UpdateStartingWaveState()
    {
        // PlayWave leaves StartingWave, so this runs once per countdown.
        if (_hudController.GetCurrentCountdownSeconds() <= 0)
        {
            _hudController.StopCountdown();
            PlayWave();
        }
    }

    private void PlayWave()
    {
        EnableChampionInput();
        _championPlayer.AttackHandler.ResetTimeLostCounter();
        _microgameState = TrainingState.Training;
        // The coroutine ends on its own when the state leaves Training.
        StartCoroutine(StartAutoSpacingOptimization());
        OnWaveStart?.Invoke();
    }

    protected override void UpdateEndState()
    {
        EndTraining();
        SetResults(_resultData);
    }

    private void EndTraining()
    {
        _microgameState = TrainingState.None;
        // Disabling the component stops Update, so no state handler runs after this.
        enabled = false;
        DisableChampionInput();
        _hudController.StopCountdown();
        // The counter holds the wave in progress, which does not count as survived; a counter of 4
        // records 3.
        _resultData.resultsGeneral.wavesSurvived = _spawnerEnemy.Counter.Value - 1;
        _spawnerEnemy.DestroyEnemy();
        _timer.StopTimer();
    }

    private void PlayerReceivedDamage(Actor attacker)
    {
        TriggerMistakeEvent();
    }

    private void EnemyDead()
    {
        // Ignores enemy deaths outside Training, such as after the player's death has already
        // stopped the wave.
        if (_microgameState != TrainingState.Training)
            return;

        if (_spawnerEnemy.IsEnemyDead())
        {
            _microgameState = TrainingState.EndWave;
            // Player death handlers are removed while the wave winds down, and CheckTrainingState
            // re-adds them on this path.
            _championPlayer.OnActorDead -= PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation -= PlayerFinishedDeadAnimation;
            _championPlayer.ToIdle();
            DisableChampionInput();
        }
    }

    private void EnemyDeadAnimation() => CheckTrainingState(true);

    private void CheckTrainingState(bool allEnemiesDead)
    {
        // Both death-animation callbacks arrive here, and only a call in EndWave has any effect.
        if (_microgameState != TrainingState.EndWave)
            return;

        // Setting EndSerie lets the next Update run UpdateEndState.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            _microgameState = TrainingState.EndSerie;
            return;
        }

        ResetChampionPosition();

        // A champion killed during the wave is revived before the next one.
        if (_championPlayer.GetState() == ActorStates.Dead)
            _championPlayer.Revive();

        // Only the enemy-death path removed the player handlers, so only it re-adds them;
        // re-adding them on the player path would subscribe them twice.
        if (allEnemiesDead)
        {
            _championPlayer.OnActorDead += PlayerDead;
            _championPlayer.OnActorFinishedDeadAnimation += PlayerFinishedDeadAnimation;
        }

        GenerateNewWave();
    }

    private ChaseEvadeAIData BuildAIData(ChaseEvadeAIDefinition definition)
    {
        // Evade and chase targets are mirrored by side: Blue evades to the right and chases to the
        // left, and any other side does the reverse.
        return new ChaseEvadeAIData(definition.timeChasing, definition.timeEvading)
        {
            _evadePos = _side == MapSide.Blue ? _rightSide : _leftSide,
            _maxChasePos = _side == MapSide.Blue ? _leftSide : _rightSide,
        };
    }

    private void PlayerDead()
    {
        if (_microgameState != TrainingState.Training)
            return;

        _microgameState = TrainingState.EndWave;
        _championPlayer.ToIdle();
        DisableChampionInput();
        // Stops the spawner's wave; the player's death animation then calls CheckTrainingState.
        _spawnerEnemy.StopWave();
    }
    private void PlayerFinishedDeadAnimation() => CheckTrainingState(false);

    public override void ResumeTraining()
    {
        Time.timeScale = 1;
        // Input returns only if the countdown has finished and a wave is in Training, so resuming
        // during the countdown does not enable input early.
        if (_hudController.GetCurrentCountdownSeconds() <= 0 && _microgameState == TrainingState.Training)
            EnableChampionInput();
    }
}
