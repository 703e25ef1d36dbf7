/*
 * Runs the mouse precision warm-up. From a timed or a survival settings asset, it sets up the
 * timer, the end condition, the mistake feedback and the circle spawner, then moves through the
 * start, training and end states. During training it reads each click, raycasts at the cursor and
 * sorts the result into a real-target hit, a trap hit or a miss. Each case updates hits, failures,
 * precision and reaction times on the HUD. Spawned circles are labeled Target or Trap here and
 * given their size, grow time and this manager. At the end, the average reaction time is stored
 * and the results are handed on.
 */
using System.Collections.Generic;
using UnityEngine;

public class MousePrecisionManager : WarmupTrainingParent, ITargetSolver
{
    public BasicSpawner basicSpawner;

    [Space(10f)]
    public MousePrecisionHit mouseHit;

    /// <summary>
    /// Collects every counter that ends up in the results and on the HUD.
    /// </summary>
    private ResultMousePrecisionData _resultData = new ResultMousePrecisionData();

    /// <summary>
    /// One 0..100 entry per click; the shown precision is the average of all entries.
    /// </summary>
    private List<int> _precisionEntries = new List<int>();

    /// <summary>
    /// Milliseconds for each real-target hit, averaged at the end.
    /// </summary>
    private List<int> _reactionTimeEntries = new List<int>();

    #region Properties
    private float _delayAfterHit;

    private FloatLogaritmic _maxRadius;

    private FloatLogaritmic _targetSpeed;

    private FloatLogaritmic _trapProbability;
    #endregion

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // The as cast yields null for any other asset type, so this path needs a
        // MousePrecisionWarmUpSO.
        MousePrecisionWarmUpSO mousePrecisionWarmUpSO = trainingParentSo as MousePrecisionWarmUpSO;
        _trainingDuration = mousePrecisionWarmUpSO.trainingDefinition.trainingDuration;
        _timer = base.gameObject.AddComponent<CountdownTimer>();

        _delayAfterHit = mousePrecisionWarmUpSO.afterHitDelay;
        // Timed mode wraps the asset's plain numbers; survival mode reads them already as
        // FloatLogaritmic.
        _maxRadius = new FloatLogaritmic(mousePrecisionWarmUpSO.maxRadius);
        _targetSpeed = new FloatLogaritmic(mousePrecisionWarmUpSO.timeToReachMaxRadius);
        _trapProbability = new FloatLogaritmic(mousePrecisionWarmUpSO.trapProbability);

        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
        
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));

        basicSpawner.OnSpawnEntity += OnSpawnedCircle;
        basicSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(mousePrecisionWarmUpSO.targetsPerSecond));
        basicSpawner.SetEntityProperties(new MousePrecisionEntityProperties(this, KeyAction.evtPlayerMoveClick));
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        MousePrecisionWarmUpSurvivalSO mousePrecisionWarmUpSO = trainingParentSo as MousePrecisionWarmUpSurvivalSO;
        // Survival has no time limit: the chronometer counts up, and the lives handler ends the
        // run.
        _trainingDuration = int.MaxValue;
        _timer = base.gameObject.AddComponent<ChronometerTimer>();

        _delayAfterHit = mousePrecisionWarmUpSO.afterHitDelay;
        _maxRadius = mousePrecisionWarmUpSO.maxRadius;
        _targetSpeed = mousePrecisionWarmUpSO.timeToReachMaxRadius;
        _trapProbability = mousePrecisionWarmUpSO.trapProbability;

        TrainingEndHandler = new LivesTrainingEndHandler(mousePrecisionWarmUpSO.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        // The cast holds because TrainingEndHandler was set to a LivesTrainingEndHandler just
        // above.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));

        basicSpawner.OnSpawnEntity += OnSpawnedCircle;
        // Survival uses the logarithmic spawn-rate variant in place of the fixed one.
        basicSpawner.SetSpawnFrequency(new SpawnLogaritmicTargetsPerSeconds(mousePrecisionWarmUpSO.targetsPerSecond));
        basicSpawner.SetEntityProperties(new MousePrecisionEntityProperties(this, KeyAction.evtPlayerMoveClick));
    }

    #region Result and hud controller definitions
    protected override void InitializeResultData()
    {
        TrainingConfigData currentTrainingData = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(currentTrainingData.trainingTitle);
        _resultData.level = currentTrainingData.level;
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Precision);
        _hudController.UpdateParameter(ScoreType.Precision, $"{_resultData.resultsGeneral.precision}%");
        _hudController.SetTimer(_timer);
    }
    #endregion

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();

        cvv = TrainingState.Training;

        OnTrainingStart?.Invoke();

        _timer.StartTimer(_trainingDuration);

        // float.MaxValue keeps the spawner running until UpdateEndState stops it.
        basicSpawner.StartSpawner(float.MaxValue);
    }

    protected override void UpdateTrainingState()
    {
        // The end is checked before input, so no click is counted in the frame the run ends.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        // Clicks are ignored while a popup is open.
        if (PopupsManager.instance.currentPopup == null)
        {
            CheckForHits();
        }
    }

    protected override void UpdateEndState()
    {
        // Disabling the component stops further state updates after this single pass.
        enabled = false;
        cvv = TrainingState.None;
        basicSpawner.StopSpawner();
        basicSpawner.ClearEntites();
        // Set before SetResults so the result holds the final average.
        _resultData.resultsGeneral.averageTime = AverageReactionTime();
        SetResults(_resultData);
        _timer.StopTimer();
    }

    private void CheckForHits()
    {
        if (InputManager.GetKeyDown(KeyAction.evtPlayerSelectClick) || InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick))
        {
            // While the game is paused, the click is dropped entirely.
            if (Time.timeScale == 0f)
            {
                return;
            }

            Vector3 positionInWorld = CameraController.MainCamera.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
            // A ray with zero direction returns the collider under that point, if any.
            RaycastHit2D raycastHit2D = Physics2D.Raycast(new Vector2(positionInWorld.x, positionInWorld.y), Vector2.zero);

            // The same vector is reused for viewport coordinates. InverseLerp maps the cursor to
            // 0..1, so x 960 on a 1920-wide screen gives 0.5.
            positionInWorld.x = Mathf.InverseLerp(0f, Screen.width, CursorController.instance.GetMousePosition().x);
            positionInWorld.y = Mathf.InverseLerp(0f, Screen.height, CursorController.instance.GetMousePosition().y);

            // In viewport coordinates, z is the distance from the camera, so markers are placed
            // one unit in front of it.
            positionInWorld.z = 1f;
            if (raycastHit2D.collider != null)
            {
                MousePrecisionClickTarget mousePrecisionClickTarget = raycastHit2D.transform.gameObject.GetComponent<MousePrecisionClickTarget>();
                // The names assigned in OnSpawnedCircle tell real targets from traps.
                if (raycastHit2D.transform.gameObject.name == "Target")
                {
                    AudioManager.instance.PlayEffectUp(0);
                    mousePrecisionClickTarget.OnClick(KeyAction.evtPlayerMoveClick);
                    // The reaction time is read right after the hit, before TargetHit stops the
                    // circle's coroutines.
                    _reactionTimeEntries.Add(mousePrecisionClickTarget.CalculateReactionTime());
                }
                else
                {
                    // Trap hit: counted as a red hit and scored as 0 precision.
                    AddFailure(ETargetTypes.Click, EFailureType.Hit);
                    AddPrecisionHit(0);
                    AudioManager.instance.PlayEffectUp(1);
                }

                // Plays the hit or trap animation at the cursor's world position.
                mousePrecisionClickTarget.TargetHit(CameraController.MainCamera.ViewportToWorldPoint(positionInWorld), _delayAfterHit);
            }
            else
            {
                // Missed click: a red marker appears at the cursor, a miss is counted and a 0
                // precision entry is added.
                MousePrecisionHit mousePrecisionHit = Instantiate(mouseHit, CameraController.MainCamera.ViewportToWorldPoint(positionInWorld), Quaternion.identity);
                mousePrecisionHit.SetColor(Color.red);
                mousePrecisionHit.OnHit(_delayAfterHit);
                AddFailure(ETargetTypes.Click, EFailureType.Missclick);
                AddPrecisionHit(0);
                AudioManager.instance.PlayEffectUp(1);
            }
        }
    }

    public void AddPrecisionHit(int newPrecision)
    {
        // Clamped so clicks outside a circle's edge add 0 rather than a negative value.
        _precisionEntries.Add(Mathf.Clamp(newPrecision, 0, 100));
        _resultData.resultsGeneral.precision = 0;
        foreach (int precisionEntry in _precisionEntries)
        {
            _resultData.resultsGeneral.precision += precisionEntry;
        }

        // Average of all entries: 80 and 0 give 40. Count is at least 1 because an entry was just
        // added.
        _resultData.resultsGeneral.precision /= _precisionEntries.Count;
        _hudController.UpdateParameter(ScoreType.Precision, $"{_resultData.resultsGeneral.precision}%");
    }

    public int AverageReactionTime()
    {
        if (_reactionTimeEntries.Count == 0)
        {
            return 0;
        }

        int sum = 0;
        foreach (int reactionTimeEntry in _reactionTimeEntries)
        {
            sum += reactionTimeEntry;
        }

        // Integer average: 300 and 451 give 375.
        return sum / _reactionTimeEntries.Count;
    }

    #region ITargetSolver
    public void AddSuccess(ETargetTypes targetType)
    {
        // Only click targets add hits, but the HUD is refreshed in every case.
        if (targetType == ETargetTypes.Click)
        {
            _resultData.resultsGeneral.hits++;
        }
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
    }

    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        AudioManager.instance.PlayEffectUp(1);
        // Failure types other than these three only raise the total failure count.
        switch (failureType)
        {
            case EFailureType.Hit:
                _resultData.redHits++;
                break;
            case EFailureType.Missclick:
                _resultData.accuracyMisses++;
                break;
            case EFailureType.Disappear:
                _resultData.expiredTargets++;
                break;
        }

        // Every failure, red hits included, raises the HUD error count.
        _resultData.resultsGeneral.failures++;
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());

        TriggerMistakeEvent();
    }
    /// <summary>
    /// Required by ITargetSolver. This manager keeps no target list, so the method does nothing.
    /// </summary>
    public void RemoveTargetFromList(BaseTarget target)
    {
    }
    #endregion

    private void OnSpawnedCircle(GameObject gameObjectSpawned)
    {
        MousePrecisionClickTarget spawnedCircle = gameObjectSpawned.GetComponent<MousePrecisionClickTarget>();
        // The probability is a percent: a value of 25 makes about a quarter of the circles traps.
        if (Random.Range(0f, 100f) < _trapProbability.GetValue())
        {
            gameObjectSpawned.name = "Trap";
            spawnedCircle.SetTrapSprite();
        }
        else
        {
            gameObjectSpawned.name = "Target";
        }
        spawnedCircle.SetManager(this);
        // Each circle draws its own size and grow time from the current values.
        spawnedCircle.SetSize(_maxRadius.GetValue());
        spawnedCircle.SetTimeToReachMaxRadius(_targetSpeed.GetValue());
    }
}
