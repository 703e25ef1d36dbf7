/*
 * Runs a training mode in which the player shoots roaming dummies while staying near, and dodging,
 * an AI enemy champion. Setup runs through overridden hooks: SetTrainingProperties or
 * SetSurvivalProperties configure the dummy spawner, thresholds, timer and end and mistake
 * handlers from a scriptable object, InstantiateChampion limits the player to aim abilities, and
 * Start spawns the enemy with its range displays and places both champions. OnTrainingStart
 * gathers input enabling, passive gold and range display activation, and UpdateStartState fires it
 * once the countdown reaches zero. Spawner events, ability hit and miss callbacks and enemy hit
 * and dodge callbacks write into _resultData. In survival mode the player's death, not the timer,
 * ends the run.
 */
using System;
using UnityEngine;

public class SpacingAimManager : MobaTrainingParent
{
    public const int COUNTDOWN_TIME = 3;
    /// <summary>
    /// Raw distance, converted by EspaceLolToUni before use. It offsets the enemy spawner from
    /// mid-lane centre and sets the player's distance in front of that spawner.
    /// </summary>
    private const float CHAMPION_RESET_POSITION_DISTANCE = 1000f;
    public const float COUNTDOWN_TIME_MULTIPLIER = 1.5f;

    [SerializeField] private GameObject _spawnerEnemy;
    [SerializeField] private AimMicrogameSpawner _dummySpawner;
    /// <summary>
    /// SpawnEnemy reads indexes 0 and 1 as the enemy's area limits, so both entries must be set.
    /// </summary>
    [SerializeField] private Transform[] _enemyLimitsTransforms = new Transform[2];
    [SerializeField] private RandomPositionCircularArea randomPositionAroundTargetCircular;
    private FloatLogaritmic attackSpeedProgression;
    private ChampionController _enemyController;
    private SpacingAI _enemyBehaviour;
    private ISpawnPositions _positionsGenerator;
    private RangeDisplay _rangeDisplayWalkable;
    private RangeDisplay _rangeDisplayAbility;
    private ToggleRangeDisplayVisibility _abilityRangeDisplayVisibilityType;
    private string _keyEnemyChampion;
    private SpacingAIDefinition _rangedCasterDefinition;
    private SpacingAIProgressionDefinition _rangedCasterSurvivalDefinition;
    private float _walkableDistance;
    private FloatLogaritmic _dummyThresholdDistance;
    private FloatLogaritmic _walkableThresholdDistance;
    private FloatLogaritmic _showOutterRangeThreshold;
    private Vector3[] _lanePath;
    private AbilityType _initialAbilityType;
    /// <summary>
    /// Shared by every callback below and handed to SetResults when the run ends.
    /// </summary>
    private ResultSpacingAim _resultData = new ResultSpacingAim();
    private GoldFeedbackDefinition _goldFeedbackDefinition;
    private int _goldOnKilledDummy;
    private FloatLogaritmic _enemyAbilityCooldown;

    #region Initialization

    protected override void Awake()
    {
        base.Awake();

        FindObjectOfType<IdleCounter>()?.Deactivate();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.None);

        // SpawnEnemy later passes this generator to the enemy AI.
        _positionsGenerator = _spawnerEnemy.GetComponent<ISpawnPositions>();
    }

    protected override void Start()
    {
        base.Start();
        
        RemoveFogOfWar();

        // Ordered so that ResetEnemyPosition runs after SpawnEnemy has created _enemyController.
        // Both repositioning calls read the enemy spawner transform placed by InitializeSpawners.
        SpawnEnemy();
        ResetEnemyPosition();
        ResetChampionPosition();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the handler that SpawnEnemy added to OnTrainingStart.
        OnTrainingStart -= _rangeDisplayWalkable.Enable;
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // Expects a SpacingAimSO. Any other type gives null here, and the next line throws.
        SpacingAimSO spacingAimSo = trainingParentSo as SpacingAimSO;

        _trainingDuration = spacingAimSo.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<CountdownTimer>();

        // Must run before _dummySpawner.SetProperties, which centres the spawn ring on the
        // spawner's current position.
        InitializeSpawners();

        _dummySpawner.SetProperties(spacingAimSo.roamTargetSpawnDefinition.minionsPerSecond
            , spacingAimSo.roamTargetSpawnDefinition.dummySpeedRange
            , spacingAimSo.roamTargetSpawnDefinition.minionsLifeSpan
            , PointSearchType.NAVMESH
            , spacingAimSo.roamTargetSpawnDefinition.spawnRadiusRestrictionPercentage);

        _dummySpawner.SetEnemyGoldValue(spacingAimSo.goldWonOnKilledDummy);
        _dummySpawner.SetMaxAliveEntities(spacingAimSo.maxDummiesAlive);

        _dummyThresholdDistance = new FloatLogaritmic(spacingAimSo.dummyHealthLossImmunityDistance);
        _walkableThresholdDistance = new FloatLogaritmic(spacingAimSo.walkableDistance);
        _showOutterRangeThreshold = new FloatLogaritmic(spacingAimSo.showOutterRangeThreshold);
        _goldFeedbackDefinition = spacingAimSo.goldFeedbackDefinition;
        // Kept locally as well, for OnTargetKilled and the result data.
        _goldOnKilledDummy = spacingAimSo.goldWonOnKilledDummy;
        _enemyAbilityCooldown = spacingAimSo.enemyAbilityCooldown;

        MistakeHandler = new MistakeHandler(this);
        // In this mode the timer decides the end of the run, checked in UpdateTrainingState.
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);

        _rangedCasterDefinition = spacingAimSo.spacingAIDefinition;

        _dummySpawner.OnEntitySuicidedEvent += OnTargetFailed;
        _dummySpawner.OnEntityKilledEvent += OnTargetKilled;
        _dummySpawner.OnSpawnEntity += AddHealthOverTimeControllerWithDistance;
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        SpacingAimSurvivalSO spacingAimSo = trainingParentSo as SpacingAimSurvivalSO;

        // Survival has no practical time limit; a ChronometerTimer counts up, and the lives
        // handler decides the end.
        _trainingDuration = int.MaxValue;

        InitializeSpawners();

        _timer = gameObject.AddComponent<ChronometerTimer>();

        _dummySpawner.SetProperties(spacingAimSo.roamTargetSpawnDefinition
            , PointSearchType.NAVMESH
            , spacingAimSo.roamTargetSpawnDefinition.spawnRadiusRestrictionPercentage);

        _dummySpawner.SetEnemyGoldValue(spacingAimSo.goldWonOnKilledDummy);
        _dummySpawner.SetMaxAliveEntities(spacingAimSo.maxDummiesAlive);

        _dummyThresholdDistance = new FloatLogaritmic(spacingAimSo.dummyHealthLossImmunityDistance);
        _walkableThresholdDistance = new FloatLogaritmic(spacingAimSo.walkableDistance);
        _showOutterRangeThreshold = new FloatLogaritmic(spacingAimSo.showOutterRangeThreshold);
        _goldFeedbackDefinition = spacingAimSo.goldFeedbackDefinition;
        _goldOnKilledDummy = spacingAimSo.goldWonOnKilledDummy;
        _enemyAbilityCooldown = spacingAimSo.enemyAbilityCooldown;

        // The same lives handler is used by the health response and as TrainingEndHandler, so
        // mistakes use up the lives that end the run.
        LivesTrainingEndHandler livesHandler = new LivesTrainingEndHandler(spacingAimSo.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);

        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, livesHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        MistakeHandler.AddResponse(new AudioResponse(1));
        MistakeHandler.AddResponse(new PlayerHealthPointsResponse(livesHandler));

        TrainingEndHandler = livesHandler;

        _rangedCasterSurvivalDefinition = spacingAimSo.spacingAIProgressionDefinition;

        _dummySpawner.OnEntitySuicidedEvent += OnTargetFailed;
        _dummySpawner.OnEntityKilledEvent += OnTargetKilled;
        _dummySpawner.OnSpawnEntity += AddHealthOverTimeControllerWithDistance;
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Input stays off until OnTrainingStart fires after the countdown.
        _championPlayer.DisableInput();
        OnTrainingStart += _championPlayer.EnableInput;
        _championPlayer.gameObject.name = "PlayerEzreal";

        // Reads _goldFeedbackDefinition, so the properties hook must already have run.
        AddPassiveGold();

        if (_isSurvival)
        {
            // In survival, death ends the run at once, and results are shown only after the death
            // animation finishes.
            _championPlayer.OnActorDead += EndTraining;
            _championPlayer.OnActorFinishedDeadAnimation += () => { SetResults(_resultData); };
        }
        else
        {
            // Outside survival the player's health is restored, so damage costs only mistakes and
            // gold.
            _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();
        }
        
        SetAimAbilities();
        _championPlayer.OnActorTookDamage += (attacker) =>
        {
            // Flips the enemy ability range visibility now, and the coroutine flips it again after
            // 2.5 seconds.
            _abilityRangeDisplayVisibilityType.FlipState();
            StartCoroutine(_abilityRangeDisplayVisibilityType.FlipVisibilityStateAfterSeconds(2.5f));
        };
    }

    private void SetAimAbilities()
    {
        _championPlayer.SpellCasterManager.DisableAllAbilitiesExcept(_championPlayer.ChampionDataSo.AimAbilities);

        // AimAbilities is a flags value. With Q|W set, only those two entries pass the HasFlag
        // check, and None is skipped because every value would contain it.
        foreach (AbilityType abilityType in System.Enum.GetValues(typeof(AbilityType)))
        {
            if (abilityType == AbilityType.None) continue;

            if (_championPlayer.ChampionDataSo.AimAbilities.HasFlag(abilityType))
            {
                BaseAbility ability = _championPlayer.SpellCasterManager.GetAbility(abilityType);
                if (ability == null) continue;
                
                // Replaces the normal cooldown with the microgame-specific one for every aim
                // ability.
                ability.CasteableData.coolDown = ability.AbilityDataSo.cooldownAimMicrogame;

                // For this keyname, Q is set not to refresh its cooldown, and W gets a
                // DamageEffect with 0 damage added to its effects.
                if (_championPlayer.ChampionDataSo.Keyname == "Ezreal")
                {
                    if (ability.AbilityDataSo.abilityType == AbilityType.AbilityQ)
                        ((EzrealQ) ability).SetAbilityToDontRefreshCooldown();

                    if (ability.AbilityDataSo.abilityType == AbilityType.AbilityW)
                    {
                        var damage = ability.gameObject.AddComponent<DamageEffect>();
                        damage.SetDamage(0);
                        ability.Effects.Add(damage);
                    }
                }
                
                if (ability is YasuoQ)
                    ((YasuoQ) ability).SetAlwaysCastTornado();
                
                // Hits and misses feed the aim counters; a miss also counts as a mistake.
                ability.AddCallbackOnHitAbility(() => OnPlayerHitAbility());
                ability.AddCallbackOnMissedAbility(() => OnPlayerMissAbility());
            }
        }
    }
    private void AddPassiveGold()
    {
        PassiveGoldHandler passiveGoldHandler = _championPlayer.gameObject.AddComponent<PassiveGoldHandler>();
        passiveGoldHandler.Initialize(_goldFeedbackDefinition.goldOnSuccess);
        passiveGoldHandler.OnWinPassiveGold += UpdateResultDataGoldValue;
        // Passive gold runs only between training start and end. Each payout goes to TotalGold
        // through UpdateResultDataGoldValue.
        OnTrainingStart += passiveGoldHandler.StartCoroutine;
        OnTrainingEnd += passiveGoldHandler.StopCoroutine;
    }
    private void SpawnEnemy()
    {
        _keyEnemyChampion = "Ahri";

        _enemyController = ChampionFactory.CreateEnemy(
            ChampionManager.GetAiChampion(_keyEnemyChampion),
            transform);
        _enemyBehaviour = _enemyController.gameObject.AddComponent<SpacingAI>();
        
        // The enemy starts with the SpellShield buff under the "Training" source.
        _enemyController.BuffManager.ApplyBuff("SpellShield", "Training");

        _enemyBehaviour.SetAreaRestrictions(_enemyLimitsTransforms[0].position,
            _enemyLimitsTransforms[1].position, 7f ,_side);

        // Makes the circular position area follow the enemy as it moves.
        randomPositionAroundTargetCircular.gameObject.AddComponent<FollowTarget>().SetTarget(_enemyController.transform);

        _enemyController.DisableInput();

        OnTrainingStart += _enemyController.EnableInput;

        // Only one definition is set, depending on which properties hook ran, so this branch must
        // match _isSurvival.
        if (_isSurvival)
        {
            _enemyController.gameObject.AddComponent<MoveSpeedOverTimeModifier>().SetParameters(
                _rangedCasterSurvivalDefinition.rangedSpeed, 5f);

            _enemyBehaviour.Initialize(_rangedCasterSurvivalDefinition, _positionsGenerator, PlayerTookHit, OnPlayerDodgedAbility);
        }
        else
        {
            _enemyController.gameObject.AddComponent<MoveSpeedOverTimeModifier>().SetParameters(
                _rangedCasterDefinition.enemyMovementSpeed, 5f);

            _enemyBehaviour.Initialize(_rangedCasterDefinition, _positionsGenerator, PlayerTookHit, OnPlayerDodgedAbility);
        }

        CanvasUIElementsSpawner.instance.InstantiateAbilityController(_enemyController);

        // The cooldown modifier and the range displays are both tied to the AI's initial ability.
        _initialAbilityType = _enemyBehaviour.GetInitialAbility();
        var initialAbility = _enemyController.SpellCasterManager.GetAbility(_initialAbilityType);
        
        _enemyController.gameObject.AddComponent<AbilityCooldownOverTimeModifier>()
            .SetParameters(
                initialAbility, 
                _enemyAbilityCooldown, 
                5f);

        //Range Display References
        _rangeDisplayAbility = _enemyController.gameObject.AddComponent<RangeDisplay>();
        _rangeDisplayAbility.SetRange(new RangeDisplayActorAbility(_enemyController, _initialAbilityType));
        _abilityRangeDisplayVisibilityType = new ToggleRangeDisplayVisibility(_rangeDisplayAbility);
        _rangeDisplayAbility.SetVisibilityType(_abilityRangeDisplayVisibilityType);
        _rangeDisplayAbility.SetVisible(true);

        _rangeDisplayWalkable = _enemyController.gameObject.AddComponent<RangeDisplay>();

        // Ring radius is the ability's hit range plus the converted walkable threshold. For
        // example, a hit range of 5 and a threshold converting to 2 start the ring at 7. The
        // scaling factor is converted the same way; the constant is passed unchanged.
        FloatLogaritmic circumference = new FloatLogaritmic(initialAbility.RangeHandler.GetRangeToHit()
                                              + EasingUtil.EspaceLolToUni(_walkableThresholdDistance.initialValue)
            , EasingUtil.EspaceLolToUni(_walkableThresholdDistance.scalingFactor)
            , _walkableThresholdDistance.constantValue);

        _rangeDisplayWalkable.SetRange(new RangeDisplayFloat(circumference));

        _rangeDisplayWalkable.gameObject.AddComponent<RangeDisplayOverTimeModifier>().SetParameters(_rangeDisplayWalkable, circumference);

        _rangeDisplayWalkable.SetColor(Color.red);

        _rangeDisplayWalkable.SetVisibilityType(new ShowWhenNearRangeDisplayVisibility(
            _rangeDisplayWalkable, _enemyController, _championPlayer, VisibilityBehaviourType.StayInside, new RangeDisplayFloat(circumference)));

        _rangeDisplayWalkable.SetTargetRangeStatusTracker(new TargetRangeStatusTracker(_rangeDisplayWalkable, _championPlayer));
        // Every change in the player's in-range state for this ring toggles the dummies' spell
        // shields.
        _rangeDisplayWalkable.TargetRangeStatusTracker.OnTargetChangedInRangeState += SetDummiesSpellShieldsActive;

        // The ring stays unrendered until the enemy's first cast, when
        // DestroyAbilityControllerHUDElement calls EnableRender.
        _rangeDisplayWalkable.DisableRender();
        _rangeDisplayWalkable.SetVisible(true);

        OnTrainingStart += _rangeDisplayWalkable.Enable;

        // Both callbacks remove themselves after running, so they act on the first cast only.
        // SetOnCooldown delays that first cast by a full cooldown.
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).AddCallBackOnCastAbility(DestroyAbilityControllerHUDElement);
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).AddCallBackOnCastAbility(FirstCastChangeVisibilityState);
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).SetOnCooldown();
        _enemyController.SetImmune(true); 
    }

    private void FirstCastChangeVisibilityState()
    {
        // One-shot: it runs on the first cast and then unregisters itself.
        _abilityRangeDisplayVisibilityType.FlipState();
        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).RemoveCallbackOnCastAbility(FirstCastChangeVisibilityState);
    }

    private void SetDummiesSpellShieldsActive(bool value)
    {
        // Covers only dummies alive now. AddHealthOverTimeControllerWithDistance sets the shield
        // state for dummies spawned later.
        foreach (GameObject dummy in _dummySpawner.GetSpawnedEntitiesList())
        {
            BuffManager dummyBuffManager = dummy.GetComponent<Actor>().BuffManager;
            if (value)
            {
                // The HasBuff checks keep repeated calls from applying or removing the buff twice.
                if (!dummyBuffManager.HasBuff("SpellShield"))
                    dummyBuffManager.ApplyBuff("SpellShield", "Training");
            }
            else
            {
                if(dummyBuffManager.HasBuff("SpellShield"))
                    dummyBuffManager.RemoveBuff("SpellShield");                
            }
        }
    }
    private void DestroyAbilityControllerHUDElement()
    {
        // On first cast, this shows the walkable ring and removes the enemy's ability box element
        // from the HUD.
        _rangeDisplayWalkable.EnableRender();

        Predicate<IMOBACanvasElement> predicate = null;
        predicate = CanvasElementIsAbilityController;

        _enemyController.DestroyCanvasElementByCondition(predicate);

        _enemyController.SpellCasterManager.GetAbility(_initialAbilityType).RemoveCallbackOnCastAbility(DestroyAbilityControllerHUDElement);
    }

    private bool CanvasElementIsAbilityController(IMOBACanvasElement element)
    {
        return element is AbilityBoxUIElement;
    }
    
    protected override void InitializeResultData()
    {
        var trainingConfig = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingConfig.trainingTitle);
        _resultData.level = trainingConfig.level;
        _resultData.SaveChampionData(trainingConfig.championSO);

        _resultData.InitializeValues();
        
        _resultData.resultsGold.goldPerSecond = _goldFeedbackDefinition.goldOnSuccess;
        _resultData.dummyGoldValue = _goldOnKilledDummy;

        // Ties the gold HUD to result changes, so gold updates need not touch the HUD themselves.
        _resultData.resultsGold.onTotalGoldWonChanged += UpdateGoldHud;
    }
    private void InitializeSpawners()
    {

        // Places the enemy spawner at mid-lane centre, offset along the lane direction for _side.
        _spawnerEnemy.transform.position = LanePathUtils.GetRelevantPositionInLane(RelevantLanePosition.Center,
            Lane.Mid) + LanePathUtils.GetLaneDirection(Lane.Mid, _side) * EasingUtil.EspaceLolToUni(CHAMPION_RESET_POSITION_DISTANCE);

        _spawnerEnemy.transform.forward = LanePathUtils.GetLaneDirection(Lane.Mid, _side.Opposite());
        
        Vector3 direction = (_spawnerEnemy.transform.position - transform.position).normalized;
        // Places the dummy spawner 10 units from this object, on the side away from the enemy
        // spawner.
        ResetDummySpawnerPosition(transform.position, direction);
    }

    protected override void InitializeEnvironment()
    {
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.MID_CIRCLE); 
    }

    protected override void InitializeObstacles()
    {
        MobaMapObstaclesManager.InstantiateObstacle(Lane.Mid, MapSide.None, "Square");
    }
    private void ResetEnemyPosition()
    {
        // The enemy faces the lane direction for _side.
        Quaternion eulerAngleRotation = Quaternion.LookRotation(LanePathUtils.GetLaneDirection(Lane.Mid, _side)); 
        Vector3 eulerSolution = eulerAngleRotation.eulerAngles; 
        _enemyController.RePosition(_spawnerEnemy.transform.position, eulerSolution);
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.AbilitiesHit | ScoreType.Gold);

        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();

        _hudController.UpdateParameter(ScoreType.AbilitiesHit, "0");
        _hudController.UpdateParameter(ScoreType.Gold, "0");
    }
    #endregion

    #region State Update Function

    protected override void UpdateStartState()
    {
        _hudController.ShowCountdown(COUNTDOWN_TIME, COUNTDOWN_TIME_MULTIPLIER);

        ProgressionTimer.StartProgression();

        _timer.StartTimer(_trainingDuration);

        // Once the countdown reaches zero, spawning starts with an effectively unlimited duration,
        // input is enabled, and OnTrainingStart fires. Switching to Training makes this branch run
        // once.
        if (_hudController.GetCurrentCountdownSeconds() <= 0)
        {
            _dummySpawner.ResetSpawnerData();
            _dummySpawner.StartSpawner(float.MaxValue);
            EnableChampionInput();
            
            OnTrainingStart?.Invoke();
            
            cvv = TrainingState.Training;
        }
    }

    protected override void UpdateTrainingState()
    {
        // Survival ignores this check; it ends through the player's OnActorDead.
        if (TrainingEndHandler.CheckFinalTraining() && !_isSurvival)
        {
            cvv = TrainingState.End;
            return;
        }
    }

    private void EndTraining()
    {
        // A state of None means the run has already ended, so a second call, such as after death,
        // does nothing.
        if (cvv == TrainingState.None)
            return;

        cvv = TrainingState.None;
        
        // Disabling the component stops its per-frame state updates.
        enabled = false;

        DisableChampionInput();
        _timer.StopTimer();

        // The spawn count is read before the spawner stops.
        _resultData.spawnedDummies = _dummySpawner.GetNumberOfEntitiesSpawned();
        _dummySpawner.StopSpawner();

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

    private void ResetChampionPosition()
    {
        float distance = EasingUtil.EspaceLolToUni(CHAMPION_RESET_POSITION_DISTANCE);
        Transform originTransform = _spawnerEnemy.transform;
        // Puts the player the same distance in front of the enemy spawner. Adding 180 to the yaw
        // turns the player to face it; a yaw of 90 becomes 270.
        Vector3 newPosition = originTransform.position + originTransform.forward * distance;

        Vector3 eulerSolution = originTransform.eulerAngles; 
        eulerSolution.y += 180f;
        
        _championPlayer.RePosition(newPosition, eulerSolution); 

        CameraController.ResetCameraPosition();
    }

    private void ResetDummySpawnerPosition(Vector3 midPos, Vector3 direction)
    {
        float dist = 10;

        Vector3 dir = Vector3.zero;

        // With this object at the origin and the enemy spawner at (0,0,20), direction is (0,0,1),
        // so the dummy spawner lands at (0,0,-10).
        dir = midPos - direction * dist;

        _dummySpawner.transform.position = dir;
    }
    private void PlayerTookHit()
    {
        // A hit from the enemy counts as a received ability and as a mistake.
        _resultData.resultsDodge.abilitiesReceived++;
        TriggerError();
    }
    private void AddHealthOverTimeControllerWithDistance(Actor dummy)
    {
        // The distance threshold is read at spawn time, so each dummy keeps the value current when
        // it appeared.
        dummy.gameObject.AddComponent<HealthOverTimeDistanceHandlerController>().Initialize(
            dummy.gameObject.GetComponent<HealthOverTimeModifier>(),
            _enemyController,
            _dummyThresholdDistance.GetValue());
    
        // The range is converted with EspaceUniToLol before the comparison. When the player is
        // beyond the walkable ring, a new dummy spawns shielded, matching the shields applied to
        // existing dummies.
        if (_rangeDisplayWalkable.GetDistanceToTarget(_enemyController, _championPlayer)
            > EasingUtil.EspaceUniToLol(_rangeDisplayWalkable.GetRange()))
        {
            dummy.BuffManager.ApplyBuff("SpellShield", "Training");
        }
    }
    #endregion

    #region Callbacks

    private void OnPlayerMissAbility()
    {
        // Callbacks that arrive after the player dies are ignored.
        if (_championPlayer.GetState() == ActorStates.Dead)
            return;

        _resultData.resultsAim.abilityMisses++;
        TriggerError();
    }

    private void TriggerError()
    {
        TriggerMistakeEvent();

        // The mistake event always fires, while gold is skipped when goldOnMistake is 0. With -10,
        // GoldLost rises by 10, TotalGold falls by 10, and the popup shows -10.
        if (_goldFeedbackDefinition.goldOnMistake == 0) return;
        
        _resultData.resultsGold.GoldLost += Mathf.Abs(_goldFeedbackDefinition.goldOnMistake);
        CanvasUIElementsSpawner.instance.InstantiateGold(_goldFeedbackDefinition.goldOnMistake,
            _championPlayer.transform.position,true);
        _resultData.resultsGold.TotalGold += _goldFeedbackDefinition.goldOnMistake;
    }
    
    private void OnPlayerHitAbility()
    {
        if (_championPlayer.GetState() == ActorStates.Dead)
            return;

        _resultData.resultsAim.abilityHits++;
        _hudController.UpdateParameter(ScoreType.AbilitiesHit, _resultData.resultsAim.abilityHits.ToString());
    }
    private void OnPlayerDodgedAbility()
    {
        if (_championPlayer.GetState() == ActorStates.Dead)
            return;

        _resultData.resultsDodge.abilitiesDodged++;
    }

    private void OnTargetKilled()
    {
        if (_championPlayer.GetState() == ActorStates.Dead)
            return;

        UpdateResultDataGoldValue(_goldOnKilledDummy);
    }
    private void OnTargetFailed()
    {
        if (_championPlayer.GetState() == ActorStates.Dead)
            return;

        // A dummy that expires unkilled counts as a mistake but costs no gold, unlike
        // TriggerError.
        TriggerMistakeEvent();
    }
    private void UpdateResultDataGoldValue(int value)
    {
        // The HUD refresh comes from onTotalGoldWonChanged, subscribed in InitializeResultData.
        _resultData.resultsGold.TotalGold += value;
    }
    private void UpdateGoldHud(int value)
    {
        _hudController.UpdateParameter(ScoreType.Gold, value.ToString());
    }
    #endregion

    #region Pause

    public override void ResumeTraining()
    {
        Time.timeScale = 1;

        // Input is restored only after the countdown and during Training, so resuming during the
        // countdown or after the end keeps it off.
        if (_hudController.GetCurrentCountdownSeconds() <= 0 && cvv == TrainingState.Training)
            EnableChampionInput();
    }

    #endregion
}
