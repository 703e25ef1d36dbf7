/*
 * Runs the warm-up aim training. A BasicSpawner creates timed targets while the player points at
 * them and presses one of four cast keys. SetTrainingProperties (countdown, timed) or
 * SetSurvivalProperties (chronometer, lives) sets up the spawn frequency, target properties, end
 * handler and mistake feedback. CheckForHits raycasts under the cursor: a target receives the
 * pressed key, while empty space spawns a red marker and counts a misclick. AddSuccess and
 * AddFailure keep the hits, failures and combo in _resultData, which SetResults receives when the
 * run ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class AimWarmUpManager : WarmupTrainingParent, ITargetSolver
{
    [SerializeField][Header("Feedback & Keys")]
    private MousePrecisionHit _mouseHit;

    [SerializeField] [Header("Spawner:")] private BasicSpawner _basicSpawner;

    private List<AimWarmUpTarget> _targetsAlive;
    private KeyAction[] _keyMap;
    private int _combo;
    private float _afterHitDelay;

    public GameObject finalResultsPrefab;

    /// <summary>
    /// The key map is built here because both setup methods pass _keyMap to
    /// AimWarmUpEntityProperties.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _keyMap = GetKeyMap();
    }

    protected override void Start()
    {
        base.Start();
        _targetsAlive = new List<AimWarmUpTarget>();
        // Every spawned object's AimWarmUpTarget is recorded as alive.
        _basicSpawner.OnSpawnEntity += (GameObject g) => { _targetsAlive.Add(g.GetComponent<AimWarmUpTarget>()); };
        _basicSpawner.StartSpawner();
    }

    private KeyAction[] GetKeyMap()
    {
        return new List<KeyAction>()
        {
            KeyAction.evtCastSpell1,
            KeyAction.evtCastSpell2,
            KeyAction.evtCastSpell3,
            KeyAction.evtCastSpell4,
        }.ToArray();
    }

    /// <summary>
    /// Timed mode ends when the countdown reaches zero. It wraps the asset's lifetime and speed in
    /// new FloatLogaritmic instances, and a mistake only shows a faint red edge.
    /// </summary>
    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        var levelProperties = trainingParentSo as AimWarmUpSO;
        _trainingDuration = levelProperties.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<CountdownTimer>();
        _basicSpawner.SetSpawnFrequency(new SpawnFrequencyTargetsPerSecond(levelProperties.targetsPerSecond));
        _basicSpawner.SetEntityProperties(new AimWarmUpEntityProperties(this,
            new FloatLogaritmic(levelProperties.targetLifeTime), new FloatLogaritmic(levelProperties.targetSpeed),
            _keyMap));
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));
    }

    /// <summary>
    /// Survival mode uses the asset's progressions directly and ends when lives run out; each
    /// mistake also updates the lives text.
    /// </summary>
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        var levelProperties = trainingParentSo as AimWarmUpSOSurvival;
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        _basicSpawner.SetSpawnFrequency(new SpawnLogaritmicTargetsPerSeconds(levelProperties.targetsPerSecond));
        _basicSpawner.SetEntityProperties(new AimWarmUpEntityProperties(this, levelProperties.targetLifeTime,
            levelProperties.targetSpeed, _keyMap));
        TrainingEndHandler = new LivesTrainingEndHandler(levelProperties.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController,
            TrainingEndHandler as LivesTrainingEndHandler));
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));
    }

    protected override void InitializeResultData()
    {
        var championConfigData = TrainingConfig.GetCurrentTrainingData();
        // Each misclick marker gets this 1.5-second value in OnHit.
        _afterHitDelay = 1.5f;
        _combo = 0;
        _resultData.trainingTitle = new TrainingTitle(championConfigData.trainingTitle);
        _resultData.level = championConfigData.level;
        _resultData.InitializeValues();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo);
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}", _combo));
        _hudController.SetTimer(_timer);
    }

    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        CursorController.instance.DefineDefaultCursor(CursorSprite.Default);
        _timer.StartTimer(_trainingDuration);
        OnTrainingStart?.Invoke();

        cvv = TrainingState.Training;
    }

    /// <summary>
    /// The end check comes first, but hits are still read on the frame the end is detected; an open
    /// popup blocks all hit input.
    /// </summary>
    protected override void UpdateTrainingState()
    {
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
        }

        if (PopupsManager.instance.currentPopup == null)
        {
            CheckForHits();
        }
    }

    /// <summary>
    /// Clears the remaining targets and stops spawning before the results are handed over.
    /// </summary>
    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        enabled = false;
        _basicSpawner.ClearEntites();
        _basicSpawner.StopSpawner();
        SetResults(_resultData);
        _timer.StopTimer();
    }

    /// <summary>
    /// Each pressed key is checked on its own, so two keys in one frame act twice. The raycast uses
    /// a zero direction, which makes it a point test under the cursor. mousePos is then reused as
    /// viewport coordinates: for example, x=960 on a 1920-pixel screen becomes 0.5, and z=1 places
    /// the marker one unit in front of the camera.
    /// </summary>
    private void CheckForHits()
    {
        if (Input.anyKeyDown)
        {
            var keyCount = _keyMap.Length;
            for (var i = 0; i < keyCount; i++)
            {
                var key = _keyMap[i];
                if (InputManager.GetKeyDown(key))
                {
                    var mousePos = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());

                    var hit = Physics2D.Raycast(new Vector2(mousePos.x, mousePos.y), Vector2.zero);
                    mousePos.x = Mathf.InverseLerp(0, Screen.width, CursorController.instance.GetMousePosition().x);
                    mousePos.y = Mathf.InverseLerp(0, Screen.height, CursorController.instance.GetMousePosition().y);
                    mousePos.z = 1f;
                    if (hit.collider)
                    {
                        var target = hit.transform.gameObject.GetComponent<AimWarmUpTarget>();
                        // A collider without an AimWarmUpTarget ends the whole check, so keys
                        // later in the loop are skipped for this frame.
                        if (!target) // MOUSE CLICK HOLE
                            return;
                        target.OnClick(key);
                    }
                    else
                    {
                        var precisionHit =
                            Instantiate(_mouseHit, Camera.main.ViewportToWorldPoint(mousePos), Quaternion.identity);
                        precisionHit.SetColor(Color.red);
                        precisionHit.OnHit(_afterHitDelay);
                        AddFailure(ETargetTypes.Null, EFailureType.Missclick);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any success raises the combo, and maxCombo keeps the highest combo reached.
    /// </summary>
    public void AddSuccess(ETargetTypes targetType)
    {
        _combo++;
        _resultData.resultsGeneral.hits++;
        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}", _combo));
        _hudController.UpdateParameter(ScoreType.Hit, _resultData.resultsGeneral.hits.ToString());
        if (_resultData.resultsGeneral.maxCombo < _combo)
        {
            _resultData.resultsGeneral.maxCombo = _combo;
        }

        AudioManager.instance.PlayEffectUp(0);
    }

    /// <summary>
    /// Any failure costs a mistake event and resets the combo to 0 before the HUD is refreshed.
    /// </summary>
    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        AudioManager.instance.PlayEffectUp(1);
        
        _resultData.resultsGeneral.failures++;
        TriggerMistakeEvent();
        _combo = 0;
        _hudController.UpdateParameter(ScoreType.Combo, string.Format("x{0}", _combo));
        _hudController.UpdateParameter(ScoreType.Error, _resultData.resultsGeneral.failures.ToString());
    }

    /// <summary>
    /// Removal goes through the spawner, using the target's iGameObject.
    /// </summary>
    public void RemoveTargetFromList(BaseTarget target)
    {
        _basicSpawner.RemoveEntity(target.iGameObject);
    }

    private ResultAimWarmUpData _resultData = new ResultAimWarmUpData();
    private List<float> _secondsTimes = new List<float>();
}
