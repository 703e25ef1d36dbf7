/*
 * Runs the dodge warm-up, a click-reaction drill in which a spawner places click targets and each
 * press of the move-click key is ray-cast at the cursor. A hit removes the target, clicks it and
 * adds the time since the previous hit to a running average. A miss spawns a red marker and counts
 * a failure. Training and survival assets choose the timer, end handler and spawn settings. The
 * state updates then start, poll for the end and finally stop spawning and publish _resultData,
 * while combo, hits, errors and average milliseconds are mirrored to the HUD on each change.
 */
using System;
using UnityEngine;

public class DodgeWarmUpManager : WarmupTrainingParent, ITargetSolver
{
    [HideInInspector]
    public DodgeWarmUpResultData _resultData = new DodgeWarmUpResultData();
    public BasicSpawner DodgeSpawner;

    [Space(10)]
    public MousePrecisionHit mouseHit;

    /// <summary>
    /// Passed to each miss marker's OnHit; it is set to 1.5 in UpdateStartState.
    /// </summary>
    private float _afterHitDelay;
    private int _combo;
    /// <summary>
    /// Running sum of measured reaction times in milliseconds; the average shown on the HUD is this
    /// sum divided by hits.
    /// </summary>
    private float _totalTime;

    private System.DateTime DTend;
    private System.DateTime DTstart;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Music is stopped when the manager is destroyed, in addition to the base cleanup.
        AudioManager.instance.StopMusic();
    }

    protected override void Start()
    {
        base.Start();

        // The handler removes itself after the first spawn, so only the first target resets
        // DTstart.
        DodgeSpawner.OnSpawnEntity += OnInitializeClickTimerFirstTime;
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        DodgeWarmUpSO so = trainingParentSo as DodgeWarmUpSO;

        _trainingDuration = so.trainingDefinition.trainingDuration;

        _timer = this.gameObject.AddComponent<CountdownTimer>();

        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());

        // Training uses a fixed spawn rate and wraps targetLifeTime in FloatLogaritmic, while
        // survival uses the logarithmic spawn rate and passes the asset's values as they stand;
        // both bind targets to evtPlayerMoveClick.
        DodgeSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(so.spawnsPerSecond));

        DodgeSpawner.SetEntityProperties(new DodgeWarmUpEntityProperties(this, new FloatLogaritmic(so.targetLifeTime), KeyAction.evtPlayerMoveClick));
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        DodgeWarmUpSurvivalSO so = trainingParentSo as DodgeWarmUpSurvivalSO;

        _trainingDuration = int.MaxValue;

        _timer = this.gameObject.AddComponent<ChronometerTimer>();

        TrainingEndHandler = new LivesTrainingEndHandler(so.trainingDefinition.lives, this);

        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse());
        // This cast is valid because TrainingEndHandler was just assigned a
        // LivesTrainingEndHandler.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));

        DodgeSpawner.SetSpawnFrequency(new SpawnLogaritmicTargetsPerSeconds(so.spawnsPerSecond));
        DodgeSpawner.SetEntityProperties(new DodgeWarmUpEntityProperties(this, so.targetLifeTime, KeyAction.evtPlayerMoveClick));
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData data = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(data.trainingTitle);
        _resultData.level = data.level;
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        // Requires _timer, which the setup methods create; with zeroed counters the HUD starts at
        // 0, 0, "x0" and "0 ms".
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo | ScoreType.MS);

        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, $"x{_combo}");
        _hudController.UpdateParameter(ScoreType.MS, $"{_resultData.resultsGeneral.averageTime} ms");
        _hudController.SetTimer(_timer);
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();

        cvv = TrainingState.Training;
        _afterHitDelay = 1.5f;
        _combo = 0;

        _timer.StartTimer(_trainingDuration);
        DodgeSpawner.StartSpawner();
        // Reaction time runs from here until the first hit, unless the first spawn resets DTstart
        // through OnInitializeClickTimerFirstTime.
        StartClickTime();

        OnTrainingStart?.Invoke();
    }

    protected override void UpdateTrainingState()
    {
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        // Clicks are ignored while any popup is open, so pressing on a popup never counts as a
        // miss.
        if (PopupsManager.instance.currentPopup == null)
        {
            CheckForHits();
        }
    }

    protected override void UpdateEndState()
    {
        Debug.Log(">>> End serie");
        cvv = TrainingState.None;
        this.enabled = false;
        DodgeSpawner.StopSpawner();
        DodgeSpawner.ClearEntites();
        SetResults(_resultData);
        _timer.StopTimer();
    }

    /// <summary>
    /// The sound, mistake event and combo reset happen for every target type, but only Click
    /// failures raise the failure count.
    /// </summary>
    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        AudioManager.instance.PlayEffectUp(1);
        if (targetType == ETargetTypes.Click)
        {
            _resultData.resultsGeneral.failures++;
        }
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());

        TriggerMistakeEvent();

        _combo = 0;
        _hudController.UpdateParameter(ScoreType.Combo, $"x{_combo}");
    }

    public void RemoveTargetFromList(BaseTarget target)
    {
        DodgeSpawner.RemoveEntity(target.iGameObject);
    }

    public void AddSuccess(ETargetTypes targetType)
    {
        // Only Click successes raise hits, while the combo grows for every type; maxCombo keeps
        // the best streak, so a combo of 4 with maxCombo 3 raises it to 4.
        if (targetType == ETargetTypes.Click)
        {
            _resultData.resultsGeneral.hits++;
        }
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());

         _combo++;
        if (_resultData.resultsGeneral.maxCombo < _combo)
        {
            _resultData.resultsGeneral.maxCombo = _combo;
        }
        _hudController.UpdateParameter(ScoreType.Combo, $"x{_combo}");
        AudioManager.instance.PlayEffectUp(0);
    }

    public void CalculateClickTime()
    {
        DTend = DateTime.Now;
        double miliseconds = (DTend - DTstart).TotalMilliseconds;
        _totalTime += (float)miliseconds;

        // The total is cast to int before the integer division, so fractions drop: a total of
        // 1530.7 ms over 3 hits gives 1530 / 3 = 510 ms.
        _resultData.resultsGeneral.averageTime = (int)(_totalTime) / _resultData.resultsGeneral.hits;

        _hudController.UpdateParameter(ScoreType.MS, $"{_resultData.resultsGeneral.averageTime} ms");
    }

    private void StartClickTime()
    {
        DTstart = DateTime.Now;
    }

    private void OnInitializeClickTimerFirstTime(GameObject g)
    {
        DTstart = DateTime.Now;
        DodgeSpawner.OnSpawnEntity -= OnInitializeClickTimerFirstTime;
    }


    private void CheckForHits()
    {
        if (InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick))
        {
            // A zero-length 2D raycast at the cursor's world point returns the collider lying
            // under it, if any.
            Vector3 worldMousePoint = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
            RaycastHit2D raycastHit2D = Physics2D.Raycast(new Vector2(worldMousePoint.x,
                                                                        worldMousePoint.y),
                                                                        Vector2.zero);



            // The cursor is re-expressed in viewport units from 0 to 1 per axis, so 960 on a
            // 1920-wide screen gives 0.5; z 1 is the camera distance that ViewportToWorldPoint
            // uses to place the miss marker.
            worldMousePoint.x = Mathf.InverseLerp(0, Screen.width, CursorController.instance.GetMousePosition().x);
            worldMousePoint.y = Mathf.InverseLerp(0, Screen.height, CursorController.instance.GetMousePosition().y);
            worldMousePoint.z = 1f;

            if (raycastHit2D.collider)
            {
                BaseClickTarget clickTarget = raycastHit2D.transform.gameObject.GetComponent<BaseClickTarget>();
                // The target leaves the spawner's list before OnClick runs; the click is then
                // timed, and the stopwatch restarts for the next target.
                RemoveTargetFromList(clickTarget);
                clickTarget.OnClick(KeyAction.none);

                CalculateClickTime();
                StartClickTime();
            }
            else
            {
                // A miss shows a red marker, passing _afterHitDelay to OnHit, and counts a Click
                // failure, which also resets the combo.
                MousePrecisionHit mousePrecHit = Instantiate(mouseHit, Camera.main.ViewportToWorldPoint(worldMousePoint), Quaternion.identity);
                mousePrecHit.SetColor(Color.red);
                mousePrecHit.OnHit(_afterHitDelay);
                AddFailure(ETargetTypes.Click, EFailureType.Missclick);
            }
        }
    }


}
