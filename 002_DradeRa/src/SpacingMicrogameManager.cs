/*
 * Runs the spacing drill. The player champion faces an AI enemy in the mid square. The player
 * earns passive gold while outside a red ring around the enemy. The player loses gold when hit by
 * the enemy's skillshot or when the patience bar empties. Standard mode reads SpacingSO and ends
 * on a countdown timer. Survival reads SpacingSurvivalSO, runs a chronometer and ends on the
 * player's death. Every gold and mistake callback changes the single _resultData, which is handed
 * to SetResults at the end.
 */
using System;
using UnityEngine;

public class SpacingMicrogameManager : MobaTrainingParent
{
    [SerializeField]
    private Transform[] _enemyLimitsTransforms = new Transform[2];
    private ResultSpacingMicrogame _resultData = new ResultSpacingMicrogame();

    private const int COUNTDOWN_TIME = 3;
    private const float COUNTDOWN_TIME_MULTIPLIER = 1.5f;
    /// <summary>
    /// This distance is converted to engine units and used twice. It offsets the enemy spawner from
    /// the mid center, and it offsets the player forward from that spawner. Because the spawner
    /// faces back along the lane, the player lands at the mid center, one distance away from the
    /// enemy.
    /// </summary>
    private const float CHAMPION_RESET_POSITION_DISTANCE = 1000;

    [SerializeField]
    private GameObject _spawnerEnemy;

    private ISpawnPositions _positionsGenerator;

    private ChampionController _enemyController;
    private SpacingAI _enemyBehaviour;

    private RangeDisplay _rangeDisplayWalkable;
    private RangeDisplay _rangeDisplayAbility;
    private ToggleRangeDisplayVisibility _abilityRangeDisplayVisibilityType;

    private string _keyEnemyChampion;

    private SpacingAIDefinition _rangedCasterDefinition;
    private SpacingAIProgressionDefinition _rangedCasterSurvivalDefinition;
    private GoldFeedbackDefinition _goldFeedbackDefinition;

    private int _goldOnPatienceMistake;

    private PatienceDefinition _patienceDefinition;
    private PatienceProgressionDefinition _patienceSurvivalDefinition;

    private float _walkableDistance;
    private FloatLogaritmic _walkableThresholdDistance;

    private IntLogaritmic _playerSpeed;

    private Vector3[] _lanePath;

    private AbilityType _initialAbilityType;

    private FloatLogaritmic _abilityCooldown;

    protected override void Awake()
    {
        base.Awake();
        FindObjectOfType<IdleCounter>()?.Deactivate();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.None);
        // This is fetched here so it is ready before Start spawns the enemy, whose AI receives it.
        _positionsGenerator = _spawnerEnemy.GetComponent<ISpawnPositions>();
    }

    protected override void Start()
    {
        base.Start();
        RemoveFogOfWar();
        // SpawnEnemy builds range trackers that take _championPlayer, so the champion must already
        // exist. ResetEnemyPosition needs the enemy that SpawnEnemy creates.
        SpawnEnemy();
        ResetEnemyPosition();
        ResetChampionPosition();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // OnTrainingStart is reached through the class, so the subscription outlives this object
        // unless removed. Without this line it would keep calling Enable on a destroyed display.
        TrainingParent.OnTrainingStart -= _rangeDisplayWalkable.Enable;
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        SpacingSO spacingSo = trainingParentSo as SpacingSO;
        _trainingDuration = spacingSo.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<CountdownTimer>();

        // The spawner must be placed before Start spawns and positions the enemy there.
        InitializeSpawners();

        _walkableThresholdDistance = new FloatLogaritmic(spacingSo.walkableDistance);

        _playerSpeed = new IntLogaritmic(spacingSo.playerSpeed);

        _goldFeedbackDefinition = spacingSo.goldFeedbackDefinition;

        _goldOnPatienceMistake = spacingSo.goldPatienceMistake;
        _patienceDefinition = spacingSo.patienceDefinition;

        // In standard mode the mistake handler gets no extra responses. Mistakes only change the
        // results and fire the mistake event.
        MistakeHandler = new MistakeHandler(this);

        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);


        _rangedCasterDefinition = spacingSo.spacingAIDefinition;
        // The config stores a plain float, which is turned into a FloatLogaritmic through the
        // cast.
        _abilityCooldown = (FloatLogaritmic)spacingSo.enemySkillshotCooldown;
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        SpacingSurvivalSO spacingSurvivalSo = trainingParentSo as SpacingSurvivalSO;
        // The duration is effectively unlimited. Survival ends through lives or the champion's
        // death, and UpdateTrainingState ignores the end handler in this mode.
        _trainingDuration = Int32.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        InitializeSpawners();

        _walkableThresholdDistance = new FloatLogaritmic(spacingSurvivalSo.walkableDistance);

        _playerSpeed = new IntLogaritmic(spacingSurvivalSo.playerSpeed);

        _goldFeedbackDefinition = spacingSurvivalSo.goldFeedbackDefinition;

        _goldOnPatienceMistake = spacingSurvivalSo.goldPatienceMistake;
        _patienceSurvivalDefinition = spacingSurvivalSo.patienceProgressionDefinition;

        // One lives handler is shared by the HUD response, the health response and
        // TrainingEndHandler, so each mistake reduces the same life count that decides the end.
        LivesTrainingEndHandler livesTrainingEndHandler = new LivesTrainingEndHandler(spacingSurvivalSo.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, livesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse(livesTrainingEndHandler));

        TrainingEndHandler = livesTrainingEndHandler;

        _rangedCasterSurvivalDefinition = spacingSurvivalSo.spacingAIProgressionDefinition;
        _abilityCooldown = spacingSurvivalSo.enemySkillshotCooldown;
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Input and abilities stay off through the countdown. Input comes back when
        // OnTrainingStart fires.
        _championPlayer.DisableInput();
        _championPlayer.SpellCasterManager.DisableAllAbilities();
        TrainingParent.OnTrainingStart += _championPlayer.EnableInput;

        _championPlayer.gameObject.AddComponent<MoveSpeedOverTimeModifier>().SetParameters(_playerSpeed, 5);

        PatienceBarUIElement patienceBar;

        if (_isSurvival)
        {
            patienceBar = CanvasUIElementsSpawner.instance.InstantiatePatienceBar(_championPlayer, _patienceSurvivalDefinition);
        }
        else
        {
            patienceBar = CanvasUIElementsSpawner.instance.InstantiatePatienceBar(_championPlayer, _patienceDefinition);
        }

        // The bar is created hidden and inactive. It is switched on at training start and off at
        // training end.
        patienceBar.PatienceBarHandler.SetActive(false);
        patienceBar.SetAlphaInvisible();

        // The configured value is normally negative and is added with its sign. For example, -30
        // takes TotalGold from 100 to 70, while GoldLost grows by 30.
        patienceBar.PatienceBarHandler.OnPatienceBarEmptied += () =>
        {
            CanvasUIElementsSpawner.instance.InstantiateGold(_goldOnPatienceMistake, _championPlayer.transform.position);

            _resultData.resultsGold.TotalGold += _goldOnPatienceMistake;
            _resultData.resultsGold.GoldLost += Mathf.Abs(_goldOnPatienceMistake);

            _resultData.mistakes++;

            TriggerMistakeEvent();
        };

        TrainingParent.OnTrainingStart += () =>
        {
            // A Unity object tests false once destroyed. These handlers hang on static events, so
            // they can run after the bar is gone.
            if (patienceBar)
            {
                patienceBar.PatienceBarHandler.SetActive(true);
            }
        };

        TrainingParent.OnTrainingEnd += () =>
        {
            if (patienceBar)
            {
                patienceBar.PatienceBarHandler.SetActive(false);
            }
        };

        // This relies on the default one-second interval, so the player earns goldOnSuccess per
        // second. That same value becomes goldPerSecond in the score formula.
        PassiveGoldHandler goldPassive = _championPlayer.gameObject.AddComponent<PassiveGoldHandler>();
        goldPassive.Initialize(_goldFeedbackDefinition.goldOnSuccess);
        goldPassive.OnWinPassiveGold += UpdateGoldValueAndHUD;

        // Training start and end switch the income on and off, and the walkable-range tracker also
        // toggles it. Repeated starts do not stack, because the handler guards on its own flag.
        TrainingParent.OnTrainingStart += goldPassive.StartCoroutine;
        TrainingParent.OnTrainingEnd += goldPassive.StopCoroutine;


        // In survival, death ends the run at once, and results are sent only after the death
        // animation. In standard mode, health is restored, so the player cannot die.
        if (_isSurvival)
        {
            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () =>
            {
                SetResults(_resultData);
            };
        }
        else
        {
            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
        }

        // Each hit flips the cyan ability ring's visibility and flips it back after 2.5 seconds.
        _championPlayer.OnActorTookDamage += (attacker) =>
        {
            _abilityRangeDisplayVisibilityType.FlipState();
            StartCoroutine(_abilityRangeDisplayVisibilityType.FlipVisibilityStateAfterSeconds(2.5f));
        };
    }

    private void SpawnEnemy()
    {
        _keyEnemyChampion = ChampionKey.Ahri.ToString();
        _enemyController = ChampionFactory.CreateEnemy(ChampionManager.GetAiChampion(_keyEnemyChampion), transform);
        _enemyBehaviour = _enemyController.gameObject.AddComponent<SpacingAI>();
        _enemyBehaviour.SetAreaRestrictions(_enemyLimitsTransforms[0].position, _enemyLimitsTransforms[1].position, 7f, _side);
        _enemyController.DisableInput();
        TrainingParent.OnTrainingStart += _enemyController.EnableInput;

        // Survival takes speed from the progression definition. Standard casts the fixed enemy
        // movement speed to IntLogaritmic.
        if (_isSurvival)
        {
            _enemyController.gameObject.AddComponent<MoveSpeedOverTimeModifier>().SetParameters(_rangedCasterSurvivalDefinition.rangedSpeed, 5);
            _enemyBehaviour.Initialize(_rangedCasterSurvivalDefinition, _positionsGenerator, PlayerTookHit, OnPlayerDodgedAbility);
        }
        else
        {
            _enemyController.gameObject.AddComponent<MoveSpeedOverTimeModifier>().SetParameters((IntLogaritmic)_rangedCasterDefinition.enemyMovementSpeed, 5);
            _enemyBehaviour.Initialize(_rangedCasterDefinition, _positionsGenerator, PlayerTookHit, OnPlayerDodgedAbility);
        }


        // This HUD box is removed by DestroyAbilityControllerHUDElement on the enemy's first cast.
        CanvasUIElementsSpawner.instance.InstantiateAbilityController(_enemyController);

        _initialAbilityType = _enemyBehaviour.GetInitialAbility();

        BaseAbility abilityToControl = _enemyController.SpellCasterManager.GetAbility(_initialAbilityType);

        // Only the initial ability gets the cooldown modifier, using the value read from config.
        _enemyController.gameObject.AddComponent<AbilityCooldownOverTimeModifier>().SetParameters(abilityToControl, _abilityCooldown, 5);


        // This cyan ring shows the skillshot's reach. Its toggle visibility is what damage and the
        // first cast flip.
        _rangeDisplayAbility = _enemyController.gameObject.AddComponent<RangeDisplay>();
        _rangeDisplayAbility.SetRange(new RangeDisplayActorAbility(_enemyController, _initialAbilityType));
        _abilityRangeDisplayVisibilityType = new ToggleRangeDisplayVisibility(_rangeDisplayAbility);

        _rangeDisplayAbility.SetVisibilityType(_abilityRangeDisplayVisibilityType);
        _rangeDisplayAbility.SetColor(Color.cyan);

        _rangeDisplayAbility.SetVisible(true);

        _rangeDisplayWalkable = _enemyController.gameObject.AddComponent<RangeDisplay>();

        // The red ring's radius is the ability's hit range plus the walkable threshold converted
        // to engine units. The scaling is converted the same way, and the constant is kept as is.
        // With the default 275 threshold, the ring reaches the converted 275 beyond the skillshot
        // range.
        FloatLogaritmic finalValue = new FloatLogaritmic(abilityToControl.RangeHandler.GetRangeToHit() + EasingUtil.EspaceLolToUni(_walkableThresholdDistance.initialValue), EasingUtil.EspaceLolToUni(_walkableThresholdDistance.scalingFactor), _walkableThresholdDistance.constantValue, null);
        _rangeDisplayWalkable.SetRange(new RangeDisplayFloat(finalValue));

        _rangeDisplayWalkable.gameObject.AddComponent<RangeDisplayOverTimeModifier>().SetParameters(_rangeDisplayWalkable, finalValue, 1) ;
        _rangeDisplayWalkable.SetVisibilityType(new ShowWhenNearRangeDisplayVisibility(_rangeDisplayWalkable, _enemyController, _championPlayer, VisibilityBehaviourType.StayInside, new RangeDisplayFloat(finalValue)));
        _rangeDisplayWalkable.SetColor(Color.red);

        _rangeDisplayWalkable.SetTargetRangeStatusTracker(new TargetRangeStatusTracker(_rangeDisplayWalkable, _championPlayer));
        // True stops passive gold and patience increase, and false restarts both. This needs the
        // patience bar from InstantiateChampion to be in spawnedCanvasElements, and the
        // PassiveGoldHandler added there.
        _rangeDisplayWalkable.TargetRangeStatusTracker.OnTargetChangedInRangeState += (value) =>
        {
            if (value)
            {
                _championPlayer.gameObject.GetComponent<PassiveGoldHandler>().StopCoroutine();
                (_championPlayer.spawnedCanvasElements.Find(p => p is PatienceBarUIElement) as PatienceBarUIElement).PatienceBarHandler.SetIncreasingState(false);
            }
            else
            {
                _championPlayer.gameObject.GetComponent<PassiveGoldHandler>().StartCoroutine();
                (_championPlayer.spawnedCanvasElements.Find(p => p is PatienceBarUIElement) as PatienceBarUIElement).PatienceBarHandler.SetIncreasingState(true);
            }
        };

        // The ring is laid out but not drawn until the enemy's first cast calls EnableRender. It
        // is enabled at training start.
        _rangeDisplayWalkable.DisableRender();
        _rangeDisplayWalkable.SetVisible(true);
        TrainingParent.OnTrainingStart += _rangeDisplayWalkable.Enable;

        // Both callbacks remove themselves when they run, so each acts on the first cast only.
        // Starting on cooldown means the first cast waits one full cooldown.
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).AddCallBackOnCastAbility(DestroyAbilityControllerHUDElement);
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).AddCallBackOnCastAbility(FirstCastChangeVisibilityState);
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).SetOnCooldown();

        // The enemy is made immune, so the player cannot damage it.
        _enemyController.SetImmune(true);
    }

    private void FirstCastChangeVisibilityState()
    {
        _abilityRangeDisplayVisibilityType.FlipState();
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).RemoveCallbackOnCastAbility(FirstCastChangeVisibilityState);
    }

    private void DestroyAbilityControllerHUDElement()
    {
        _rangeDisplayWalkable.EnableRender();
        Predicate<IMOBACanvasElement> predicate = CanvasElementIsAbilityController;
        _enemyController.DestroyCanvasElementByCondition(predicate);
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).RemoveCallbackOnCastAbility(DestroyAbilityControllerHUDElement);
    }

    private bool CanvasElementIsAbilityController(IMOBACanvasElement element)
    {
        if (element is AbilityBoxUIElement)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This must run after the training properties are set, because it reads
    /// _goldFeedbackDefinition. InitializeValues comes last, so every counter starts at zero.
    /// </summary>
    protected override void InitializeResultData()
    {
        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();
        
        _resultData.trainingTitle = new TrainingTitle(trainingData.trainingTitle);
        _resultData.level = trainingData.level;
        _resultData.resultsGold.goldPerSecond = _goldFeedbackDefinition.goldOnSuccess;
        _resultData.resultsGold.onTotalGoldWonChanged += UpdateGoldHud;
        
        _resultData.SaveChampionData(trainingData.championSO);

        _resultData.InitializeValues();
    }
    private void UpdateGoldHud(int value)
    {
        _hudController.UpdateParameter(ScoreType.Gold, value.ToString());
    }

    private void InitializeSpawners()
    {
        // The enemy spawner sits one reset distance from the mid center along the lane direction
        // for _side. It faces the opposite way, back toward the center.
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Center, Lane.Mid, MapSide.None) + (LanePathUtils.GetLaneDirection(Lane.Mid, _side) * EasingUtil.EspaceLolToUni(CHAMPION_RESET_POSITION_DISTANCE));
        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite());
    }

    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.MID_SQUARE);
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Square");
    }

    private void ResetEnemyPosition()
    {
        // The enemy faces along the lane direction for _side, which is the opposite of the
        // spawner's forward.
        Quaternion rotation = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side));
        Vector3 adaptedEuler = rotation.eulerAngles;

        _enemyController.RePosition(_spawnerEnemy.transform.position, adaptedEuler);
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Gold);
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
    }

    /// <summary>
    /// The HUD is not touched here. InitializeResultData hooks UpdateGoldHud to
    /// resultsGold.onTotalGoldWonChanged.
    /// </summary>
    private void UpdateGoldValueAndHUD(int value)
    {
        _resultData.resultsGold.TotalGold += value;
    }

    /// <summary>
    /// OnTrainingStart fires and the state moves to Training only once the countdown reads zero or
    /// less. That event enables input, patience, passive gold and the red ring.
    /// </summary>
    protected override void UpdateStartState()
    {
        _hudController.ShowCountdown(COUNTDOWN_TIME, COUNTDOWN_TIME_MULTIPLIER, false);
        ProgressionTimer.StartProgression();
        _timer.StartTimer(_trainingDuration);

        if (_hudController.GetCurrentCountdownSeconds() <= 0)
        {
            TrainingParent.OnTrainingStart?.Invoke();
            cvv = TrainingState.Training;
        }
    }

    protected override void UpdateTrainingState()
    {
        // Only standard mode moves to End here. Survival ends through the champion's OnActorDead.
        if (TrainingEndHandler.CheckFinalTraining() && !_isSurvival)
        {
            cvv = TrainingState.End;
        }
    }

    /// <summary>
    /// The guard lets this run once, whether it is reached from UpdateEndState or from the death
    /// event. Disabling the component stops Unity from calling its update methods.
    /// </summary>
    private void EndTraining()
    {
        if(cvv == TrainingState.None)
        {
            return;
        }
        cvv = TrainingState.None;
        enabled = false;
        DisableChampionInput();
        _timer.StopTimer();
        Destroy(_enemyController.gameObject);
        _hudController.StopCountdown();
    }
    protected override void UpdateEndState()
    {
        if (!_isSurvival)
        {
            EndTraining();
            SetResults(_resultData);
        }
    }

    /// <summary>
    /// Adding 180 degrees to the spawner's yaw makes the player face along the lane direction,
    /// toward the enemy. The camera is then snapped to the player's new position.
    /// </summary>
    private void ResetChampionPosition()
    {
        float initialResetDistance = EasingUtil.EspaceLolToUni(CHAMPION_RESET_POSITION_DISTANCE);
        Transform parent = _spawnerEnemy.transform;
        Vector3 position = parent.position + parent.forward * initialResetDistance;

        Vector3 eulerAngles = parent.eulerAngles;
        eulerAngles.y += 180;

        _championPlayer.RePosition(position, eulerAngles);
        CameraController.ResetCameraPosition();
    }

    /// <summary>
    /// The absolute value is used, so the config's sign does not matter here. For example, -50
    /// takes TotalGold from 120 to 70 and adds 50 to GoldLost.
    /// </summary>
    private void PlayerTookHit()
    {
        CanvasUIElementsSpawner.instance.InstantiateGold(_goldFeedbackDefinition.goldOnMistake, _championPlayer.transform.position);

        _resultData.resultsDodge.abilitiesReceived++;

        _resultData.resultsGold.GoldLost += Mathf.Abs(_goldFeedbackDefinition.goldOnMistake);
        _resultData.resultsGold.TotalGold -= Mathf.Abs(_goldFeedbackDefinition.goldOnMistake);

        _resultData.mistakes++;

        TriggerMistakeEvent();
    }

    /// <summary>
    /// Dodges are not counted once the player is dead, such as a skillshot that resolves after a
    /// survival death.
    /// </summary>
    private void OnPlayerDodgedAbility()
    {
        if(_championPlayer.GetState() == ActorStates.Dead)
        {
            return;
        }
        _resultData.resultsDodge.abilitiesDodged++;
    }

    /// <summary>
    /// Time always resumes, but input returns only if the countdown has finished and the state is
    /// Training.
    /// </summary>
    public override void ResumeTraining()
    {
        Time.timeScale = 1;
        if (_hudController.GetCurrentCountdownSeconds() <= 0 && cvv == TrainingState.Training)
        {
            EnableChampionInput();
        }
    }
}
