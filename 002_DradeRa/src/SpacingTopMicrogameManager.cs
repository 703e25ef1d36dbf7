/*
 * Runs a top-lane spacing drill with a dummy, an enemy champion driven by SpacingTopAI, and the
 * player's champion. One of two setters reads the training asset. The timed setter wraps plain
 * values and uses a countdown timer, while the survival setter keeps progression values and uses a
 * chronometer and a lives handler. Start places the player, has SpacingTopMicrogameSpawner create
 * the dummy and enemy, and wires the patience bar, enemy range ring and ability box to the
 * training start and end events. Enemy ability hits and an emptied patience bar cost gold recorded
 * in _resultData, while cvv moves from the countdown to Training and finally to None.
 */
using System;
using UnityEngine;

public class SpacingTopMicrogameManager : MobaTrainingParent
{
    [SerializeField] 
    private SpacingTopMicrogameSpawner _spawnerEnemy;
    [SerializeField] 
    private float _distanceFromObstacleToCenter;

    private const int COUNTDOWN_TIME = 3;
    private const float COUNTDOWN_TIME_MULTIPLIER = 1.5f;

    private GoldFeedbackDefinition _goldFeedbackDefinition;
    private PatienceDefinition _patienceDefinition;
    private PatienceProgressionDefinition _patienceSurvivalDefinition;

    private RangeDisplay _enemyAbilityRangeDisplay;
    private ToggleRangeDisplayVisibility _abilityRangeDisplayVisibilityType;

    private ChampionController _enemy;
    private Actor _dummy;

    private AbilityType _initialAbilityType;

    private IntLogaritmic _playerSpeed;

    private DateTime _startWaveTime;
    private TimeSpan _elapsedTimeInWave;
    private DateTime _enteredZone;
    private TimeSpan _timeInsideZone;
    private float _totalTimeInsideZone;

    private IntLogaritmic _patienceGoldMistake;

    private int _distanceFromDummy;

    private ResultSpacingTopMicrogame _resultData = new ResultSpacingTopMicrogame();

    private int _goldOverSecond;

    private FloatLogaritmic _abilityCooldown;
    
    protected override void Awake()
    {
        base.Awake();

        // Hides the idle counter if the scene has one; the null-conditional call skips the case
        // where none exists.
        var idleHud = FindObjectOfType<IdleCounter>();
        idleHud?.Deactivate();
    }

    protected override void Start()
    {
        base.Start();
        // Order matters here. The player is placed from the spawner's position before
        // SpawnEntities moves the spawner back along its forward axis.
        ResetChampionPosition();
        SpawnEnemies();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Expects a SpacingTopSO. Timed mode wraps its plain values in new FloatLogaritmic and
        // IntLogaritmic objects, so later code reads both modes through GetValue.
        SpacingTopSO spacingTopSo = trainingParentSo as SpacingTopSO;
        
        _trainingDuration = spacingTopSo.trainingDefinition.trainingDuration;
        // The timer is added here, before TimerTrainingEndHandler is built from it at the end of
        // this method.
        _timer = gameObject.AddComponent<CountdownTimer>();

        // The spawner must be placed before SetParameters, which centres the retreat area on the
        // spawner's current position.
        InitializeSpawner();
        _spawnerEnemy.SetParameters(spacingTopSo.spacingTopAIDefinition, spacingTopSo.enemySpawnDistanceFromDummy,
            spacingTopSo.meleeSingleChasingCaster, spacingTopSo.rangedSingleChasingCaster);
        
        _abilityCooldown = new FloatLogaritmic(spacingTopSo.spacingTopAIDefinition.enemyAbilityCooldown);
        
        // In timed mode no responses are added to this mistake handler.
        MistakeHandler = new MistakeHandler(this);

        _playerSpeed = new IntLogaritmic(spacingTopSo.playerSpeed);

        _distanceFromDummy = spacingTopSo.playerSpawnDistanceFromDummy;
        
        _goldFeedbackDefinition = spacingTopSo.goldFeedbackDefinition;
        _goldOverSecond = spacingTopSo.goldGainedPerSecond;

        _patienceGoldMistake = (IntLogaritmic)spacingTopSo.patienceGoldMistake;
        _patienceDefinition = spacingTopSo.patienceDefinition;

        TrainingEndHandler = new TimerTrainingEndHandler(_timer,this);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        SpacingTopSurvivalSO spacingTopSo = trainingParentSo as SpacingTopSurvivalSO;

        // Survival does not end by time. UpdateTrainingState ignores the end handler when
        // _isSurvival is set, and the run ends through the death-animation subscription in
        // InstantiateChampion.
        _trainingDuration = Int32.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        
        InitializeSpawner();
        _spawnerEnemy.SetParametersSurvival(spacingTopSo.spacingTopAIDefinition, spacingTopSo.enemySpawnDistanceFromDummy,
            spacingTopSo.meleeSingleChasingCaster, spacingTopSo.rangedSingleChasingCaster);
        
        _abilityCooldown = spacingTopSo.spacingTopAIDefinition.enemyAbilityCooldown;
        
        TrainingEndHandler = new LivesTrainingEndHandler(spacingTopSo.trainingDefinition.lives,this);
        
        MistakeHandler = new MistakeHandler(this);
        // Both casts rely on TrainingEndHandler being the LivesTrainingEndHandler created above,
        // so these lines must stay after it.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse((LivesTrainingEndHandler)TrainingEndHandler));

        _playerSpeed = spacingTopSo.playerSpeed;

        _distanceFromDummy = spacingTopSo.playerSpawnDistanceFromDummy;
        
        _goldFeedbackDefinition = spacingTopSo.goldFeedbackDefinition;
        _goldOverSecond = spacingTopSo.goldGainedPerSecond;

        _patienceGoldMistake = spacingTopSo.patienceGoldMistake;
        _patienceSurvivalDefinition = spacingTopSo.patienceProgressionDefinition;
    }
    
    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Survival ends the training once the player's death animation finishes. Timed mode only
        // halts play on death and leaves the timer running.
        if (_isSurvival)
        {
            _championPlayer.OnActorFinishedDeadAnimation += UpdateEndState;
        }
        else
        {
            _championPlayer.OnActorDead += PlayerDead;
        }

        // Passive gold is added to _resultData through UpdateResultDataGoldValue, and the handler
        // is started and stopped with the training events.
        PassiveGoldHandler passiveGoldHandler = _championPlayer.gameObject.AddComponent<PassiveGoldHandler>();
        passiveGoldHandler.Initialize(_goldOverSecond, 1f);
        passiveGoldHandler.OnWinPassiveGold += UpdateResultDataGoldValue;
        TrainingParent.OnTrainingStart += passiveGoldHandler.StartCoroutine;
        TrainingParent.OnTrainingEnd += passiveGoldHandler.StopCoroutine;

        MoveSpeedOverTimeModifier speedModifierOverTime = _championPlayer.gameObject.AddComponent<MoveSpeedOverTimeModifier>();
        speedModifierOverTime.SetParameters(_playerSpeed, 5);
        
        // Input stays off until the countdown in UpdateStartState ends. All spells are disabled
        // while attacking is enabled.
        DisableChampionInput();

        _championPlayer.SpellCasterManager.DisableAllAbilities();
        _championPlayer.EnableAttacking();

        // Each hit on the player flips the enemy range ring's visibility and schedules another
        // flip 2.5 seconds later.
        _championPlayer.OnActorTookDamage += _ =>
        {
            _abilityRangeDisplayVisibilityType.FlipState();
            StartCoroutine(_abilityRangeDisplayVisibilityType.FlipVisibilityStateAfterSeconds(2.5f));
        };
    }

    private void ResetChampionPosition()
    {
        // Example: with the spawner at P facing f and a converted distance D, the champion goes to
        // P + f·D with its yaw turned 180 degrees. It then faces back toward P, where the dummy is
        // later placed.
        var translateSpace = EasingUtil.EspaceLolToUni(_distanceFromDummy);
        var spawnerEnemyTransform = _spawnerEnemy.transform;
        
        var position = spawnerEnemyTransform.position + spawnerEnemyTransform.forward * translateSpace;
        var eulerAngles = spawnerEnemyTransform.eulerAngles;
        eulerAngles.y += 180f;
        
        _championPlayer.RePosition(position, eulerAngles);
        CameraController.ResetCameraPosition();
    }

    private void SpawnEnemies()
    {
        _spawnerEnemy.SpawnEntities();
        _enemy = _spawnerEnemy.GetEnemy();
        _dummy = _spawnerEnemy.GetDummy();

        // The enemy's initial ability drives the cooldown, the hit and miss callbacks, the range
        // ring and the ability box below.
        _initialAbilityType = _enemy.GetComponent<SpacingTopAI>().GetInitialAbility();

        var initialAbility = _enemy.SpellCasterManager.GetAbility(_initialAbilityType);

        // Survival attaches a cooldown modifier to the player's object, built from the progression
        // value and 5. Timed mode writes one fixed cooldown into the ability's data.
        if (_isSurvival)
        {
            AbilityCooldownOverTimeModifier cooldownModifier = _championPlayer.gameObject.AddComponent<AbilityCooldownOverTimeModifier>();
            cooldownModifier.SetParameters(initialAbility, _abilityCooldown, 5);
        }
        else
        {
            initialAbility.CasteableData.coolDown = _abilityCooldown.GetValue();
        }
        
        _enemy.SpellCasterManager.AddCallbackOnHit(EnemyHitAbility);
        _enemy.SpellCasterManager.AddCallbackOnMiss(EnemyMissedAbility);

        _championPlayer.SetBaseMovementSpeed(_playerSpeed.GetValue());
        
        // These three helpers read _enemy, _dummy and _initialAbilityType, so they must run after
        // the assignments above.
        AddPatienceBar();
        AddRangeDisplay();
        AddEnemyAbilityBox();
    }

    private void AddRangeDisplay()
    {
        _enemyAbilityRangeDisplay = _enemy.gameObject.AddComponent<RangeDisplay>();
        var enemyAbilityRange = new RangeDisplayActorAbility(_enemy, _initialAbilityType);
        _enemyAbilityRangeDisplay.SetRange(enemyAbilityRange);
        _enemyAbilityRangeDisplay.SetVisible(true);
        _enemyAbilityRangeDisplay.SetColor(Color.red);
        _abilityRangeDisplayVisibilityType = new ToggleRangeDisplayVisibility(_enemyAbilityRangeDisplay, true);
        _enemyAbilityRangeDisplay.SetVisibilityType(_abilityRangeDisplayVisibilityType);
        // The ring is shown during the countdown, and a flip of its state is scheduled 2.5 seconds
        // after training starts.
        TrainingParent.OnTrainingStart += () => StartCoroutine(_abilityRangeDisplayVisibilityType.FlipVisibilityStateAfterSeconds(2.5f));
    }

    private void AddEnemyAbilityBox()
    {
        CanvasUIElementsSpawner.instance.InstantiateAbilityController(_enemy);
        // The cast callback removes itself in DestroyAbilityControllerHUDElement, so the ability
        // box is taken down on the first cast only. Every hit of this ability also raises the
        // shared mistake event.
        _enemy.SpellCasterManager.GetAbility(_initialAbilityType).AddCallBackOnCastAbility(DestroyAbilityControllerHUDElement);
        _enemy.SpellCasterManager.GetAbility(_initialAbilityType).AddCallbackOnHitAbility(TriggerMistakeEvent);
        _enemy.SpellCasterManager.GetAbility(_initialAbilityType).SetOnCooldown();
    }

    private void DestroyAbilityControllerHUDElement()
    {
        Predicate<IMOBACanvasElement> canvasElementIsAbilityController = CanvasElementIsAbilityController;
        _enemy.DestroyCanvasElementByCondition(canvasElementIsAbilityController);
        _enemy.SpellCasterManager.GetAbility(_initialAbilityType).RemoveCallbackOnCastAbility(DestroyAbilityControllerHUDElement);
    }

    private bool CanvasElementIsAbilityController(IMOBACanvasElement element)
    {
        return element is AbilityBoxUIElement;
    }

    private PatienceBarUIElement AddPatienceBar()
    {
        PatienceBarUIElement patienceBarHudInstance;
        // Survival builds the bar from the progression definition, and timed mode builds it from
        // the fixed one.
        if (_isSurvival)
        {
            patienceBarHudInstance = CanvasUIElementsSpawner.instance.InstantiatePatienceBar(_dummy, _patienceSurvivalDefinition);
        }
        else
        {
            patienceBarHudInstance = CanvasUIElementsSpawner.instance.InstantiatePatienceBar(_dummy, _patienceDefinition);
        }
        
        patienceBarHudInstance.PatienceBarHandler.OnPatienceBarEmptied += PatienceMistake;
        TrainingParent.OnTrainingStart +=
            () =>
            {
                patienceBarHudInstance.PatienceBarHandler.SetActive(true);
                patienceBarHudInstance.PatienceBarHandler.SetIncreasingState(false);
            };
        
        TrainingParent.OnTrainingEnd +=
            () =>
            {
                patienceBarHudInstance.PatienceBarHandler.SetActive(false);
            };
        
        // Any attack received by the dummy refills the bar to its maximum.
        _dummy.OnActorReceivedAttack += _ =>
        {
            patienceBarHudInstance.PatienceBarHandler.SetPatienceMaxValue();
        };

        _enemy.GetComponent<SimpleFiniteStateMachine>().OnEnteredState += aiState =>
        {
            // These strings must match the state names of the enemy's SimpleFiniteStateMachine.
            // The bar is deactivated in either chasing state and reactivated on Retreating, and
            // other states leave it as it is.
            if (aiState == "ShortChasing" ||
                aiState == "LongChasing")
            {
                patienceBarHudInstance.PatienceBarHandler.SetActive(false);
            }
            else if (aiState == "Retreating")
            {
                patienceBarHudInstance.PatienceBarHandler.SetActive(true);
            }
        };

        return patienceBarHudInstance;
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData trainingConfigData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingConfigData.trainingTitle);
        _resultData.level = trainingConfigData.level;
        _resultData.SaveChampionData(trainingConfigData.championSO);
        _resultData.ResultsAttacks.attackStatisticsCounter = new AttackStatisticsCounter(_championPlayer.AttackHandler);
        _resultData.ResultsAttacks.attackDeviationCounter = new AttackDeviationCounter(_championPlayer.AttackDeviation);
        _resultData.resultsGold.goldPerSecond = _goldOverSecond;
        _resultData.InitializeValues();
        _resultData.resultsGold.onTotalGoldWonChanged += UpdateGoldHud;
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Gold);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
    }

    private void InitializeSpawner()
    {
        // Puts the spawner at the top lane's centre and points it along the mid lane's direction
        // toward the opposite side. SetParameters and ResetChampionPosition both depend on this
        // placement.
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Center, Lane.Top);
        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite());
    }
    
    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Top, MapSide.None);

        // Each post sits at its side's tier-one top-lane turret position, moved back by
        // _distanceFromObstacleToCenter against that side's lane direction and rotated to look
        // along it. With a direction of (0,0,1) and a distance of 2, the post lands 2 units lower
        // on z than the turret position.
        Vector3 postPositionLeft = LanePathUtils.GetRelevantPositionInLane(
            RelevantLanePosition.Tier1Turret,
            Lane.Top,
            _side.Opposite()
        ) - LanePathUtils.GetLaneDirection(
            Lane.Top, 
            _side.Opposite()
        ) * _distanceFromObstacleToCenter;
        
        Quaternion postRotationLeft = Quaternion.LookRotation(
            LanePathUtils.GetLaneDirection(
                Lane.Top,
                _side.Opposite()));
        
        MobaMapObstaclesManager.InstantiateObstacle(
            "Obstacle",
            postPositionLeft,
            postRotationLeft);

        Vector3 postPositionRight = LanePathUtils.GetRelevantPositionInLane(
            RelevantLanePosition.Tier1Turret,
            Lane.Top,
            _side
        ) - LanePathUtils.GetLaneDirection(
            Lane.Top,
            _side
        ) * _distanceFromObstacleToCenter;
        
        Quaternion postRotationRight = Quaternion.LookRotation(
            LanePathUtils.GetLaneDirection(
                Lane.Top,
                _side)
        );

        MobaMapObstaclesManager.InstantiateObstacle(
            "Obstacle",
            postPositionRight,
            postRotationRight);
    }

    private void UpdateResultDataGoldValue(int value)
    {
        _resultData.resultsGold.TotalGold += value;
    }

    private void UpdateGoldHud(int value)
    {
        _hudController.UpdateParameter(ScoreType.Gold, value.ToString());
    }

    protected override void UpdateStartState()
    {
        // While the HUD countdown still has seconds left, this returns after the three calls
        // above. Only when the countdown reaches zero is input enabled, the HUD shown,
        // OnTrainingStart raised and cvv set to Training.
        _hudController.ShowCountdown(COUNTDOWN_TIME, COUNTDOWN_TIME_MULTIPLIER);
        ProgressionTimer.StartProgression();
        _timer.StartTimer(_trainingDuration);

        if (_hudController.GetCurrentCountdownSeconds() > 0)
        {
            return;
        }

        EnableChampionInput();
        _hudController.gameObject.SetActive(true);

        OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // In survival the end handler is not checked here.
        if (TrainingEndHandler.CheckFinalTraining() && !_isSurvival)
        {
            cvv = TrainingState.End;
        }
    }

    protected override void UpdateEndState()
    {
        EndTraining();
        SetResults(_resultData);
    }

    private void EndTraining()
    {
        // The None guard makes repeated calls skip the teardown, so it runs once even if
        // UpdateEndState is reached more than once.
        if (cvv == TrainingState.None)
        {
            return;
        }
        
        cvv = TrainingState.None;
        // Disabling the component stops Unity from calling its Update.
        enabled = false;
    
        _championPlayer.ToIdle();
        DisableChampionInput();
        _spawnerEnemy.StopWave();
        _hudController.StopCountdown();
        _timer.StopTimer();
    }

    private void EnemyHitAbility()
    {
        // Unless the training key marks survival, a hit restores full health. The mode is read
        // from the training key here rather than from _isSurvival.
        if (!EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey))
        {
            _championPlayer.ResetHealth();
        }

        // GoldLost counts the size of the penalty while TotalGold takes its sign. With
        // goldOnMistake at -50, GoldLost rises by 50 and TotalGold falls by 50.
        _resultData.resultsGold.GoldLost += Mathf.Abs(_goldFeedbackDefinition.goldOnMistake);

        CanvasUIElementsSpawner.instance.InstantiateGold(_goldFeedbackDefinition.goldOnMistake,
            _championPlayer.transform.position, true);

        _resultData.resultsGold.TotalGold += _goldFeedbackDefinition.goldOnMistake;

        _resultData.resultDodge.abilitiesReceived += 1;
    }

    private void EnemyMissedAbility()
    {        
        _resultData.resultDodge.abilitiesDodged += 1;
    }

    private void PatienceMistake()
    {
        // Same bookkeeping as an ability hit, using _patienceGoldMistake, and it also raises the
        // shared mistake event.
        _resultData.resultsGold.GoldLost += Mathf.Abs(_patienceGoldMistake.GetValue());
        _resultData.resultsGold.TotalGold += _patienceGoldMistake.GetValue();
        _resultData.dummyMistake += 1;

        CanvasUIElementsSpawner.instance.InstantiateGold(_patienceGoldMistake.GetValue(),
            _championPlayer.transform.position, true);
        
        TriggerMistakeEvent();
    }

    private void PlayerDead()
    {
        // Acts only during Training, and unlike EndTraining it leaves the timer and cvv unchanged.
        if (cvv != TrainingState.Training)
        {
            return;
        }
        _championPlayer.ToIdle();
        DisableChampionInput();
        _spawnerEnemy.StopWave();
    }
    
    public override void ResumeTraining()
    {
        Time.timeScale = 1;
        // Input comes back only after the countdown and while training, so resuming from a pause
        // during the countdown does not give control early.
        if (_hudController.GetCurrentCountdownSeconds() <= 0 &&
            cvv == TrainingState.Training)
        {
            EnableChampionInput();
        }
    }
}
