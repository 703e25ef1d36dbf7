/*
 * Runs a warm-up with two target kinds at once. Click targets come from ClickTargetSpawner and are
 * meant for the move-click key. Minions come from a BasicSpawner and report through their
 * LastHitWarmUpTarget events. This manager is the solver for both, so every hit or failure ends in
 * AddSuccess or AddFailure, which update results, HUD totals, the combo and audio. Training ends
 * on a countdown timer and survival when lives run out.
 */
using System.Collections.Generic;
using UnityEngine;

public class LastHitWarmUp2Manager : WarmupTrainingParent, ITargetSolver
{
    /// <summary>
    /// ClickTargetSpawner adds each click target here, and RemoveTargetFromList drops it again when
    /// the target removes itself.
    /// </summary>
    public List<BaseTarget> targetsAlive = new List<BaseTarget>();
    public SpawnCircleArea _spawnZone;
    public ClickTargetSpawner TargetClickTargetSpawner;
    public BasicSpawner _minionSpawner;
    [Space(10f)] public MousePrecisionHit mouseHit;

    private float _afterHitDelay;
    private int _team;
    private int _combo;
    /// <summary>
    /// This is the viewport offset per team. Blue (-1) centres click targets at screen (0.35, 0.35)
    /// and red (1) at (0.65, 0.65).
    /// </summary>
    private Vector2 _teamOffset = new Vector2(0.15f, 0.15f);
    private Vector2 _minionOffset = new Vector2(2, 1);
    private ResultLastHitWarmUp2Data _resultData = new ResultLastHitWarmUp2Data();

    protected override void Awake()
    {
        base.Awake();
        var trainingResults = TrainingConfig.GetCurrentTrainingData();
        // The side is stored as -1 for blue and 1 for red, and this sign flips both the click-area
        // offset and the minion-zone offset.
        _team = trainingResults.GetSide() == MapSide.Blue ? -1 : 1;
    }

    protected override void Start()
    {
        base.Start();
        // Hooks each spawned minion's events, so its outcome reaches OnSuccess or OnFailure.
        _minionSpawner.OnSpawnEntity += g =>
        {
            g.GetComponent<LastHitWarmUpTarget>().onSucces += OnSuccess;
            g.GetComponent<LastHitWarmUpTarget>().onFailure += OnFailure;
        };

        // Blue (-1) adds (2, 1) to the spawn offset, while red subtracts it.
        _spawnZone.spawnOffset -= _team * _minionOffset;
        // Minions start spawning here in Start, while click targets wait for UpdateStartState.
        _minionSpawner.StartSpawner(float.MaxValue);
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        LastHitWarmUp2SO data = trainingParentSo as LastHitWarmUp2SO;
        _trainingDuration = data.trainingDefinition.trainingDuration;
        this._timer = gameObject.AddComponent<CountdownTimer>();
        TargetClickTargetSpawner.SetProperties(data.spawnAreaRadius, new FloatLogaritmic(data.warmUpClickSpawnDefinition.lifetime), new FloatLogaritmic(data.warmUpClickSpawnDefinition.clickTargetsPerSecond), _teamOffset, _team);
        // Initialize must follow SetProperties and come before SpawnTargets, since it creates the
        // spawn routine.
        TargetClickTargetSpawner.Initialize(this);

        // The minion spawn frequency reuses the click targets-per-second definition.
        _minionSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(data.warmUpClickSpawnDefinition.clickTargetsPerSecond));
        _minionSpawner.SetEntityProperties(new LastHitWarmUpEntityProperties(new FloatLogaritmic(data.LastHitWarmUpMinionDefinition.minHealthDecay),  new FloatLogaritmic(data.LastHitWarmUpMinionDefinition.maxHealthDecay), new FloatLogaritmic(data.LastHitWarmUpMinionDefinition.thresHold)));

        _minionSpawner.SetSpawnMaxEntities(data.LastHitWarmUpMinionSpawnerDefinition.maxSpheres);
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.04f));
        
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        LastHitWarmUp2SurvivalSO data = trainingParentSo as LastHitWarmUp2SurvivalSO;
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();

        TargetClickTargetSpawner.SetProperties(data.spawnAreaRadius, data.warmUpClickSpawnDefinition.lifetime, data.warmUpClickSpawnDefinition.clickTargetsPerSecond, _teamOffset, _team);
        TargetClickTargetSpawner.Initialize(this);

        // Survival samples this rate once through GetValue, while the click spawner samples its
        // own rate again before each spawn.
        _minionSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(data.warmUpClickSpawnDefinition.clickTargetsPerSecond.GetValue()));
        _minionSpawner.SetEntityProperties(new LastHitWarmUpEntityProperties(data.LastHitWarmUpMinionDefinition.minHealthDecay, data.LastHitWarmUpMinionDefinition.maxHealthDecay, data.LastHitWarmUpMinionDefinition.lifeThresHold));
        _minionSpawner.SetSpawnMaxEntities(data.LastHitWarmUpMinionSpawnerDefinition.maxSpheres);

        TrainingEndHandler = new LivesTrainingEndHandler(data.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(.04f));
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo);
        _hudController.UpdateParameter(ScoreType.Combo, $"x{_combo}");
        _hudController.SetTimer(_timer);
    }

    protected override void InitializeResultData()
    {
        var trainingConfig = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(trainingConfig.trainingTitle);
        _resultData.level = trainingConfig.level;
        _resultData.InitializeValues();
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        cvv = TrainingState.Training;
        // Each miss marker receives this 1.5 s value through OnHit.
        _afterHitDelay = 1.5f;
        OnTrainingStart?.Invoke();
        _timer.StartTimer(_trainingDuration);
        TargetClickTargetSpawner.SpawnTargets();
    }

    protected override void UpdateTrainingState()
    {
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        if(PopupsManager.instance.currentPopup == null)
        {
            CheckForHits();
        }
    }

    void CheckForHits()
    {
        // Only frames with an attack key pressed are checked.
        if (!InputManager.IsAnyAttackKeyDown())
        { 
            return;
        }

        // A raycast with a zero direction returns whatever collider contains the cursor point.
        Vector3 screenPosition = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());

        RaycastHit2D hit = Physics2D.Raycast(new Vector2(screenPosition.x, screenPosition.y), Vector2.zero);

        // The cursor's viewport position places the miss marker: x 960 on a 1920-wide screen gives
        // 0.5, and z 1 puts the marker one unit in front of the camera.
        screenPosition.x = Mathf.InverseLerp(0, Screen.width, CursorController.instance.GetMousePosition().x);
        screenPosition.y = Mathf.InverseLerp(0, Screen.height, CursorController.instance.GetMousePosition().y);
        screenPosition.z = 1;
        if (hit.collider)
        {
            var target = hit.transform.gameObject.GetComponent<BaseClickTarget>();
            // When a ClickTarget is hit by any attack key other than move-click, the hit counts as
            // one Click failure and the target is removed without OnClick. Otherwise OnClick gets
            // KeyAction.none, which always scores a success.
            if(target.GetType() == typeof(ClickTarget) && !InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick))
            {
                Mistake(screenPosition);
                target.Remove();
            }
            else
            target.OnClick();
        }
        else
        {
            // Pressing on empty space is a miss.
            Mistake(screenPosition);
        }
    }

    void Mistake(Vector3 mousePos)
    {
        var hit = Instantiate(mouseHit, Camera.main.ViewportToWorldPoint(mousePos), Quaternion.identity);
        hit.SetColor(Color.red);
        hit.OnHit(_afterHitDelay);
        AddFailure(ETargetTypes.Click, EFailureType.Missclick);
    }

    #region ITargetSolver
    /// <summary>
    /// Destroys the minion through its spawner and books a Minion Disappear failure.
    /// </summary>
    public void OnFailure(LastHitWarmUpTarget target)
    {
        _minionSpawner.RemoveEntity(target.gameObject); AddFailure(ETargetTypes.Minion, EFailureType.Disappear);
    }

    public void OnSuccess(LastHitWarmUpTarget target)
    {
        _minionSpawner.RemoveEntity(target.gameObject);
        AddSuccess(ETargetTypes.Minion);
    }

    /// <summary>
    /// The Hit entry shows clicks plus kills. The combo grows by one per success, and maxCombo
    /// follows it: combo 4 with a max of 3 raises the max to 4.
    /// </summary>
    public void AddSuccess(ETargetTypes targetType)
    {
        AudioManager.instance.PlayEffectUp(0);
        switch(targetType)
        {
            case ETargetTypes.Click:
                _resultData.resultsWarmupClicks.clickHits++;
            break;
            case ETargetTypes.Minion:
                _resultData.ResultsEnemyEntities.entitiesKilled++;
            break;
        }
        _hudController.UpdateParameter(ScoreType.Hit, (_resultData.resultsWarmupClicks.clickHits + _resultData.ResultsEnemyEntities.entitiesKilled).ToString());

        _combo++;
        if(_resultData.resultsGeneral.maxCombo < _combo)
        {
            _resultData.resultsGeneral.maxCombo = _combo;
        }
        _hudController.UpdateParameter(ScoreType.Combo, $"x{_combo}");
    }

    /// <summary>
    /// Any failure resets the combo to 0 and shows the combined failure count. It also fires the
    /// mistake responses, such as losing a life in survival. Target types not listed still reset
    /// the combo.
    /// </summary>
    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        switch (targetType)
        {
            case ETargetTypes.Click:
                _resultData.resultsWarmupClicks.clickFailures++;
                break;
            case ETargetTypes.Minion:
                _resultData.ResultsEnemyEntities.entitiesFailed++;
                break;
        }
        _combo = 0;
        _hudController.UpdateParameter(ScoreType.Error, (_resultData.resultsWarmupClicks.clickFailures + _resultData.ResultsEnemyEntities.entitiesFailed).ToString());
        _hudController.UpdateParameter(ScoreType.Combo, $"x{_combo}");

        TriggerMistakeEvent();
        AudioManager.instance.PlayEffectUp(1);
    }
    #endregion

    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        enabled = false;
        _minionSpawner.StopSpawner();
        _minionSpawner.ClearEntites();
        TargetClickTargetSpawner.StopSpawnTargets();
        DeleteAliveTargets();
        SetResults(_resultData);
        _timer.StopTimer();
    }

    public void RemoveTargetFromList(BaseTarget target)
    {
        targetsAlive.Remove(target);
    }

    /// <summary>
    /// Calls ToDestroy rather than Remove, so the loop never changes targetsAlive while it
    /// iterates; the list is emptied afterwards.
    /// </summary>
    private void DeleteAliveTargets()
    {
        foreach(BaseTarget target in targetsAlive)
        {
            target.ToDestroy();
        }
        targetsAlive.Clear();
    }
}
