/*
 * Drives an aim warm-up session that combines clickable targets with the lane-dodging minigame.
 * The mode-specific setup picks a timer, end condition and mistake responses, then initialises the
 * spawner and minigame with the same level asset; the start state launches both. During training,
 * each key press from the key map is resolved against targets under the cursor, and targets,
 * misses and minigame outcomes all funnel into AddSuccess and AddFailure, which update result
 * counters, HUD counts and the combo. The end state copies the minigame tallies into the result
 * data and hands it to SetResults.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimMapWarmUpManager : WarmupTrainingParent, ITargetSolver
{
    public ResultAimMapWarmUpData _resultData = new ResultAimMapWarmUpData();
    public List<BaseTarget> targetsAlive = new List<BaseTarget>();
    public AimMapSpawner targetSpawner;
    public KeyAction[] keyMap;
    public AimMapMinigame minigameManager;
    [Space(10)] public MousePrecisionHit mouseHit;

    /// <summary>
    /// Minigame tallies are kept here rather than in _resultData until UpdateEndState copies them
    /// over.
    /// </summary>
    private int minigameDodges;
    private int failedMinigameDodges;

    private int combo;

    private float _afterHitDelay;

    private ScreenEdgeDamageFeedbackController _screenEdge;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AudioManager.instance.StopMusic();
    }

    protected override void Awake()
    {
        base.Awake();
        _screenEdge = FindObjectOfType<ScreenEdgeDamageFeedbackController>();
        // Must be set here, in Awake, because the minigame reads it in its own Start to pick a
        // panel placeholder.
        minigameManager.minimapSide = TrainingConfig.GetCurrentTrainingData().GetMinimapPosition();
        keyMap = GetKeyMap();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        AimMapWarmUpSO levelSO = trainingParentSo as AimMapWarmUpSO;
        _trainingDuration = levelSO.trainingDefinition.trainingDuration;

        // Timed mode: a countdown ends the run at the level's duration, and each mistake only
        // flashes the screen edge.
        _timer = gameObject.AddComponent<CountdownTimer>();
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));


        targetSpawner.Initialize(this, levelSO);
        minigameManager.Initialize(this, levelSO);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        AimMapWarmUpSurvivalSO levelSO = trainingParentSo as AimMapWarmUpSurvivalSO;
        // Survival has no time limit; the chronometer counts up and running out of lives ends the
        // run.
        _trainingDuration = int.MaxValue;

        _timer = gameObject.AddComponent<ChronometerTimer>();
        TrainingEndHandler = new LivesTrainingEndHandler(levelSO.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        // Mistakes here also update the lives HUD through the lives end handler.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, TrainingEndHandler as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));

        targetSpawner.Initialize(this, levelSO);
        minigameManager.Initialize(this, levelSO);
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo);

        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}", combo));

        _hudController.SetTimer(_timer);
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData levelConfig = TrainingConfig.GetCurrentTrainingData();
        _resultData.trainingTitle = new TrainingTitle(levelConfig.trainingTitle);
        _resultData.level = levelConfig.level;
        _resultData.InitializeValues();
    }

    private KeyAction[] GetKeyMap()
    {
        // Order matters: CheckForHits scans all but the last two entries, which are the minigame's
        // lane keys.
        return new List<KeyAction>()
        {
            KeyAction.evtPlayerMoveClick,
            KeyAction.evtCastSpell1,
            KeyAction.evtCastSpell2,
            KeyAction.evtCastSpell3,
            KeyAction.evtCastSpell4,
            KeyAction.evtCastAvatarSpell1,
            KeyAction.evtCastAvatarSpell2
        }.ToArray();
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        cvv = TrainingState.Training;

        combo = 0;
        // Delay passed to each miss marker's OnHit.
        _afterHitDelay = 1.5f;

        OnTrainingStart?.Invoke();
        _timer.StartTimer(_trainingDuration);

        targetSpawner.SpawnTargets();
        minigameManager.StartMinigame();
    }

    protected override void UpdateTrainingState()
    {
        // The end check runs before input so nothing is scored on the frame the run ends.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        if (PopupsManager.instance.currentPopup == null)
        {
            CheckForHits();
        }
    }

    private void CheckForHits()
    {
        // Early exit: the per-key loop only runs on a frame where some key went down.
        if (!Input.anyKeyDown || PopupsManager.instance.currentPopup != null)
        {
            return;
        }

        // len - 2 leaves out evtCastAvatarSpell1 and evtCastAvatarSpell2, which steer the minigame
        // instead.
        for (int i = 0, len = keyMap.Length; i < len - 2; i++)
        {
            KeyAction key = keyMap[i];
            if (InputManager.GetKeyDown(key))
            {
                Vector3 mouseCoord = CursorController.instance.GetMousePosition();
                Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseCoord);
                // A zero-direction raycast acts as a point query at the cursor; the first hit
                // carrying a BaseClickTarget takes the input.
                RaycastHit2D[] hits2D = Physics2D.RaycastAll(new Vector2(mouseWorldPos.x, mouseWorldPos.y), Vector2.zero);

                BaseClickTarget baseClickTarget = null;

                foreach (var hit in hits2D)
                {
                    if (hit.collider == null)
                    {
                        continue;
                    }

                    baseClickTarget = hit.transform.GetComponent<BaseClickTarget>();

                    if (baseClickTarget != null)
                    {
                        break;
                    }
                }

                // The cursor is turned into viewport fractions with z = 1, so the miss marker is
                // placed one unit in front of the camera.
                Vector3 pointViewport = new Vector3(Mathf.InverseLerp(0, Screen.width, mouseCoord.x),
                    Mathf.InverseLerp(0, Screen.height, mouseCoord.y), 1);

                if (baseClickTarget != null)
                {
                    baseClickTarget.OnClick(key);
                }
                else
                {
                    MousePrecisionHit mouseHit =
                        Instantiate(this.mouseHit, Camera.main.ViewportToWorldPoint(pointViewport), Quaternion.identity);
                    mouseHit.SetColor(Color.red);
                    mouseHit.OnHit(_afterHitDelay);

                    // A missed move-click counts as a click failure; any other key counts as an
                    // ability miss.
                    ETargetTypes targetType = key == KeyAction.evtPlayerMoveClick ? ETargetTypes.Click : ETargetTypes.Key;
                    AddFailure(targetType, EFailureType.Missclick);
                }
            }
        }
    }

    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        // Failures outside the Training state, such as late collisions after the end, are ignored.
        if (!cvv.Equals(TrainingState.Training))
        {
            return;
        }

        switch (targetType)
        {
            case ETargetTypes.Click:
                _resultData.resultsWarmupClicks.clickFailures++;
                break;
            case ETargetTypes.Key:
                _resultData.resultsAim.abilityMisses++;
                break;
            case ETargetTypes.Minigame:
                failedMinigameDodges++;
                _screenEdge.Display();
                break;
        }

        switch (failureType)
        {
            case EFailureType.Hit:
                AudioManager.instance.PlayEffectUp(1);
                break;
            case EFailureType.Missclick:
                AudioManager.instance.PlayEffectUp(1);
                break;
        }

        // The error counter shows the sum of all three failure tallies.
        _hudController.UpdateParameter(ScoreType.Error,
            (_resultData.resultsWarmupClicks.clickFailures +
             _resultData.resultsAim.abilityMisses + failedMinigameDodges).ToString());

        TriggerMistakeEvent();

        // Any failure breaks the combo.
        combo = 0;
        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}", combo));
    }

    public void RemoveTargetFromList(BaseTarget target)
    {
        targetsAlive.Remove(target);
    }

    public void AddSuccess(ETargetTypes targetType)
    {
        if (!cvv.Equals(TrainingState.Training))
        {
            return;
        }

        // Minigame dodges play no sound, unlike click and key hits.
        switch (targetType)
        {
            case ETargetTypes.Click:
                AudioManager.instance.PlayEffectUp(0);
                _resultData.resultsWarmupClicks.clickHits++;
                break;
            case ETargetTypes.Key:
                AudioManager.instance.PlayEffectUp(0);
                _resultData.resultsAim.abilityHits++;
                break;
            case ETargetTypes.Minigame:
                minigameDodges++;
                break;
        }

        _hudController.UpdateParameter(ScoreType.Hit,
            (_resultData.resultsWarmupClicks.clickHits + _resultData.resultsAim.abilityHits + minigameDodges).ToString());

        combo++;
        // maxCombo keeps the best streak, e.g. streaks of 4, then 7, then 3 leave it at 7.
        if (_resultData.resultsGeneral.maxCombo < combo)
        {
            _resultData.resultsGeneral.maxCombo = combo;
        }

        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}", combo));
    }

    protected override void UpdateEndState()
    {
        // Leaving Training first makes AddSuccess and AddFailure ignore anything that arrives
        // afterwards; disabling the component stops further updates.
        cvv = TrainingState.None;
        enabled = false;
        _resultData.minigameDodges = minigameDodges;
        // The total is derived as dodges plus failed dodges, not counted separately.
        _resultData.totalMinigameObstacles = minigameDodges + failedMinigameDodges;
        SetResults(_resultData);
        _timer.StopTimer();
        targetSpawner.StopSpawnTargets();
    }
}
