/*
 * Runs the defensive kiting warm-up, where spawned spheres chase the player and must be killed
 * with auto-attacks before they touch it. A training or survival asset sets up the spawner, the
 * player's movement and attack components, the timer and the end and mistake handlers. The state
 * updates then start the timer and poll the end handler each frame. At the end they stop spawning,
 * clear spheres, publish results and disable the player. Spheres report back through onSuccess and
 * onFailure, which update the shared counters in _resultData and the HUD.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(DisplayResultsTrainingHandle))]
public class DefensiveKitingWarmUpManager : WarmupTrainingParent, ITargetSolver
{
    /// <summary>
    /// Its GameObject is handed to every spawned sphere as the object to chase.
    /// </summary>
    public PlayerSphereWarmupMovement _playerMovement;
    public PlayerSphereWarmupAttack playerAttack;

    private int _totalSpheresSpawned;

    [SerializeField] private BasicSpawner _targetSpawner;

    [SerializeField] private AttackVisualizerWarmup attackVisualizer;

    /// <summary>
    /// AddSuccess and AddFailure write into this object, and UpdateEndState hands it to SetResults.
    /// </summary>
    private ResultKitingWarmUpData _resultData = new ResultKitingWarmUpData();

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        _targetSpawner.StartSpawner(float.MaxValue);
        // The counting handler is attached after StartSpawner, so an entity raised during that
        // call itself is not counted in _totalSpheresSpawned.
        _targetSpawner.OnSpawnEntity += (g) =>
        {
            ++_totalSpheresSpawned;
            return;
        };
        // Needs playerAttack.Initialize to have run first, because AttackHandler stays null until
        // Initialize adds the AttackHandlerWarmup component.
        attackVisualizer.Initialize(playerAttack.AttackHandler);
    }

    private KeyAction[] GetKeyMap()
    {
        return new List<KeyAction>
        {
            KeyAction.evtPlayerMoveClick,
            KeyAction.evtPlayerSelectClick,
            KeyAction.evtPlayerAttackMove,
            KeyAction.evtPlayerAttackMoveClick,
            KeyAction.evtPlayerStopPosition
        }.ToArray();
    }

    /// <summary>
    /// Training mode wraps the asset's plain numbers in FloatLogaritmic or IntLogaritmic here, and
    /// pairs a CountdownTimer with TimerTrainingEndHandler so that the clock ends the session.
    /// </summary>
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        DefensiveKitingWarmUpSO so = trainingParentSo as DefensiveKitingWarmUpSO;

        _trainingDuration = so.trainingDefinition.trainingDuration;

        _targetSpawner.SetSpawnMaxEntities(so.enemyDefinition.maxTargets);
        _targetSpawner.SetSpawnFrequency(new SpawnLogaritmicTargetsPerSeconds(new FloatLogaritmic(so.enemyDefinition.targetsPerSecond)));

        _targetSpawner.SetEntityProperties(new EnemySphereDefensiveKitingWarmUpEntityProperties(new FloatLogaritmic(so.enemyDefinition.minMoveSpeed),
                                                                                                new FloatLogaritmic(so.enemyDefinition.maxMoveSpeed),
                                                                                                so.enemyDefinition.minSize,
                                                                                                so.enemyDefinition.maxSize,
                                                                                                new IntLogaritmic(so.enemyDefinition.health),
                                                                                                _playerMovement.gameObject,
                                                                                                this)
                                                                                                );

        _playerMovement.Initialize(new FloatLogaritmic(so.playerDefinition.movementSpeed));

        playerAttack.Initialize(so.playerDefinition.attackRange, so.playerDefinition.windUpPercentage, new FloatLogaritmic(so.playerDefinition.attackSpeed));

        // The timer is added as a component here, so InitializeHUD and UpdateStartState depend on
        // this method, or SetSurvivalProperties, having run first.
        _timer = this.gameObject.AddComponent<CountdownTimer>();

        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
    }
    /// <summary>
    /// Survival mode passes the asset's values through as they stand. It sets _trainingDuration to
    /// int.MaxValue with a ChronometerTimer and ends the session through LivesTrainingEndHandler
    /// instead of the clock.
    /// </summary>
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        DefensiveKitingWarmUpSurvivalSO so = trainingParentSo as DefensiveKitingWarmUpSurvivalSO;

        _trainingDuration = int.MaxValue;

        _targetSpawner.SetSpawnMaxEntities(so.enemyDefinition.maxTargets);
        _targetSpawner.SetSpawnFrequency(new SpawnLogaritmicTargetsPerSeconds(so.enemyDefinition.targetsPerSecond));

        _targetSpawner.SetEntityProperties(new EnemySphereDefensiveKitingWarmUpEntityProperties(so.enemyDefinition.targetMinMoveSpeed,
                                                                                                so.enemyDefinition.targetMaxMoveSpeed,
                                                                                                so.enemyDefinition.minSize,
                                                                                                so.enemyDefinition.maxSize,
                                                                                                so.enemyDefinition.targetHealth,
                                                                                                _playerMovement.gameObject,
                                                                                                this)
                                                                                                );

        _playerMovement.Initialize(so.playerDefinition.movementSpeed);

        playerAttack.Initialize(so.playerDefinition.attackRange, so.playerDefinition.windUpPercentage, so.playerDefinition.attackSpeed);

        _timer = this.gameObject.AddComponent<ChronometerTimer>();

        TrainingEndHandler = new LivesTrainingEndHandler(so.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        // The cast holds only because TrainingEndHandler was assigned a LivesTrainingEndHandler
        // above; moving this line before that assignment would break it.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();

        // _timer is whichever timer the setup method added; in survival, the int.MaxValue duration
        // goes to the ChronometerTimer.
        _timer.StartTimer(_trainingDuration);

        OnTrainingStart?.Invoke();
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {
        // Training updates only ask the end handler whether the session is over; hits and failures
        // arrive through the sphere callbacks instead.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
        }
    }

    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        // Disabling the component stops Unity's per-frame callbacks on it, so this end path is not
        // repeated.
        this.enabled = false;
        // The spawner is stopped before it is cleared, so no new sphere appears after the clear.
        _targetSpawner.StopSpawner();
        _targetSpawner.ClearEntites();
        
        SetResults(_resultData);

        _playerMovement.enabled = false;
        playerAttack.enabled = false;
        _timer.StopTimer();
    }

    /// <summary>
    /// Target reaches the player -> Failure
    /// </summary>
    public void onFailure(GameObject target)
    {
        // The sphere leaves the spawner's list before the failure is counted, with Minion and
        // Missclick passed as fixed values.
        _targetSpawner.RemoveEntity(target.gameObject);
        AddFailure(ETargetTypes.Minion, EFailureType.Missclick);
    }
    /// <summary>
    /// Target clicked and dies -> Success
    /// </summary>
    public void onSuccess(GameObject target)
    {
        _targetSpawner.RemoveEntity(target.gameObject);
        AddSuccess(ETargetTypes.Minion);
    }

    /// <summary>
    /// targetType is not read; every success adds one hit and refreshes the Hit value on the HUD.
    /// </summary>
    public void AddSuccess(ETargetTypes targetType)
    {
        _resultData.resultsGeneral.hits++;
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
    }

    /// <summary>
    /// Each failure adds one, refreshes the Error value, raises the mistake event and plays sound
    /// effect 1.
    /// </summary>
    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        _resultData.resultsGeneral.failures++;
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        TriggerMistakeEvent();
        AudioManager.instance.PlayEffectUp(1);
    }

    public void RemoveTargetFromList(BaseTarget target)
    {

    }

    protected override void InitializeHUD()
    {
        // Only hits and errors are shown, combined as flags with bitwise OR.
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error);
        _hudController.SetTimer(_timer);
    }

    protected override void InitializeResultData()
    {
        // The title and level come from the currently selected training, and InitializeValues then
        // zeroes the counters.
        TrainingConfigData data = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(data.trainingTitle);
        _resultData.level = data.level;
        _resultData.InitializeValues();
    }
}
