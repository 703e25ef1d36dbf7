/*
 * Abstract base for a training scene that drives the TrainingState stages and produces the final
 * result. Awake prepares the camera, tool hub and progression timer, chains the static start and
 * end handlers, and starts a leaderboard fetch. Start chooses and clones the brain, feeds it
 * merged level data and loads mode-specific properties before it sets the state to Start. Update
 * passes each frame to the abstract method for the current state and ticks the brain runner only
 * while training. SetResults finalises and publishes the result once, and OnDestroy restores the
 * camera, time scale and static delegates for the next scene.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using DebugTools.ToolsHub;
using DradeRa;
using DradeRa.Runtime;
using UnityEngine;

public abstract class TrainingParent : MonoBehaviour
{
    public enum TrainingState { None, Start, Training, End }

    /// <summary>
    /// Static, so its handlers persist between instances. Awake copies the handlers it holds into
    /// OnTrainingStart or OnTrainingEnd.
    /// </summary>
    public static Delegates.VoidVoidDelegate StaticOnTrainingStart;
    public static Delegates.VoidVoidDelegate StaticOnTrainingEnd;
    /// <summary>
    /// Static and shared by every instance. OnDestroy sets it to null together with OnWaveStart and
    /// OnTrainingEnd.
    /// </summary>
    public static Delegates.VoidVoidDelegate OnTrainingStart;
    public static Delegates.VoidVoidDelegate OnWaveStart;
    Delegates.VoidVoidDelegate OnTrainingMechanicMistake;
    public Delegates.VoidVoidDelegate OnTrainingMechanicSuccess;
    public static Delegates.VoidVoidDelegate OnTrainingEnd;
    public Delegates.VoidTDelegate<ResultData> OnTrainingFinalResults;

    protected int _trainingDuration;
    protected bool _isSurvival;

    /// <summary>
    /// Current TrainingState that Update dispatches on. In this class only Start and
    /// ForceEndTraining assign it.
    /// </summary>
    protected TrainingState cvv;
    protected TimerBase _timer;
    protected DisplayResultsTrainingHandle _displayResults;
    
    public ITrainingEndHandler TrainingEndHandler;
    public MistakeHandler MistakeHandler;

    // WASD tracking. Set in Training scenes, tracked and saved in results

    protected bool _wasdUsed = false;
    private bool _resultsSubmitted = false; // This is to avoid the same results being submitted multiple times

    /// <summary>
    /// Kicked off once during <see cref="Awake"/>. Completes in the background while training runs.
    /// </summary>
    private Task<LeaderBoardEntry> _previousBest;
    /// <summary>
    /// Set by InitializeWasdTracking and used both for the WASD grace period and as the
    /// survival-time fallback in SetResults.
    /// </summary>
    protected float _timeAtStart;

    [SerializeField] protected DradeRa.DradeRa dradeRaConfig;

    [SerializeField] protected bool UseBrainSystem = false;

    public DradeRa.DradeRa Brain;

    protected DradeRaRunner _brainRunner;

    protected abstract void InitializeHUD();

    protected abstract void InitializeResultData();

    protected abstract void SetTrainingProperties(TrainingParentSO trainingParentSo);

    protected abstract void SetSurvivalProperties(TrainingParentSO trainingParentSo);

    protected abstract void UpdateStartState();
    protected abstract void UpdateTrainingState();
    protected abstract void UpdateEndState();

    protected const float WASD_GRACE_PERIOD = 5f; //Hardcoded variable so the WASD tracker isn't bugged by being activated at the beginning of the scene

    public void ForceEndTraining()
    {
        // Takes effect on the next Update, which then calls UpdateEndState every frame.
        cvv = TrainingState.End;
    }

    public void SubscribeToMistakeEvent(Delegates.VoidVoidDelegate method)
    {
        OnTrainingMechanicMistake += method;
    }

    public void UnsubscribeToMistakeEvent(Delegates.VoidVoidDelegate method)
    {
        OnTrainingMechanicMistake -= method;
    }

    public void SubscribeToTrainigEndEvent(Delegates.VoidVoidDelegate method)
    {
        OnTrainingEnd += method;
    }

    public void UnsubscribeToTrainigEndEvent(Delegates.VoidVoidDelegate method)
    {
        OnTrainingEnd -= method;
    }

    public void TriggerMistakeEvent()
    {
        OnTrainingMechanicMistake?.Invoke();
    }

    protected virtual void Awake()
    {
        _brainRunner = new DradeRaRunner(this);
        
        SetUpCamera();

        TrainingToolsHub.Spawn(this);
        
        ProgressionTimer.Reset();
        _displayResults = GetComponent<DisplayResultsTrainingHandle>();
        // += adds the handlers that StaticOnTrainingStart holds at this moment, so handlers added
        // to it later are not part of OnTrainingStart.
        OnTrainingStart += StaticOnTrainingStart;
        OnTrainingEnd += StaticOnTrainingEnd;

        // Started here so the fetch can finish while the training runs. The task may be null, as
        // LoadPreviousBest shows.
        _previousBest = LoadPreviousBest();
    }

    /// <summary>
    /// Kicks off the one-time <c>GetMyEntryAsync</c> for the training we're about to
    /// start. Returns null when the user is not logged in, no training is active
    /// or the training is a custom one.
    /// </summary>
    private static Task<LeaderBoardEntry> LoadPreviousBest()
    {
        var td = TrainingConfig.GetCurrentTrainingData();
        if (PlayerDB.userData == null
            || td?.trainingTitle == null
            || td.trainingSource == TrainingSource.Custom)
        {
            return null;
        }
        return LeaderBoardClient.GetMyEntryAsync(
            td.trainingTitle.trainingKey,
            td.level);
    }

    protected void InitializeBrainModules()
    {
        // The serialized config is the default, and a non-null brain from the map definition for
        // the current task mode replaces it.
        Brain = dradeRaConfig;

        var td = TrainingConfig.GetCurrentTrainingData();

        if (td != null && td.trainingTitle != null && td.trainingTitle.DefinitionSO != null)
        {
            var taskMode = EasingUtil.GetTaskMode(td.trainingTitle.trainingKey);
            var overrideBrain = td.trainingTitle.DefinitionSO.GetBrain(taskMode);
            if (overrideBrain != null)
            {
                Brain = overrideBrain;
            }
        }

        if (Brain != null)
        {
            // Runtime changes go to the copy and not the asset, and removing the "(Clone)" suffix
            // keeps the copy's name equal to the source's.
            Brain = UnityEngine.Object.Instantiate(Brain);
            Brain.name = Brain.name.Replace("(Clone)", "");
        }

        if (td != null)
        {
            // Merged in three passes, with later sources overwriting earlier keys: level data,
            // then launch args, then pending test data. Example: a key set to 5 by the level and 7
            // by the args ends as 7.
            var firestoreData = new System.Collections.Generic.Dictionary<string, object>();

            if (td.levelSO != null && td.levelSO.rawFirestoreData != null)
            {
                foreach (var kvp in td.levelSO.rawFirestoreData)
                {
                    firestoreData[kvp.Key] = kvp.Value;
                }
            }

            if (td.args != null)
            {
                foreach (var kvp in td.args)
                {
                    firestoreData[kvp.Key] = kvp.Value;
                }
            }

            if (TrainingConfig.PendingTestData != null)
            {
                foreach (var kvp in TrainingConfig.PendingTestData)
                {
                    firestoreData[kvp.Key] = kvp.Value;
                }
                // Cleared so the test data applies to one training only.
                TrainingConfig.PendingTestData = null;
            }

            if (Brain != null)
            {
                Brain.SetFirestoreData(firestoreData);
            }

            if (td.trainingTitle != null)
            {
                Debug.Log($"\n>>> [MAP INITIATED] <<<\nCurrently playing map: {td.trainingTitle.trainingKey}\nLoaded Firestore Level Config ID: {td.level}\n");
            }
        }
        
        var hud = UnityEngine.Object.FindObjectOfType<DradeRa.Runtime.UI.UserCustomSettingsHUD>(true);
        if (hud != null)
        {
            hud.ApplyLaunchedSaveState(Brain);
        }

        // The HUD save state is applied to Brain before this call, and RuntimeModules go to the
        // HUD only after it.
        _brainRunner.Initialize(Brain);

        if (hud != null)
        {
            hud.InitializeWithRuntimeModules(Brain, _brainRunner.RuntimeModules);
        }
    }

    protected virtual void OnDestroy()
    {
        // Undoes camera, actor-validation and time-scale changes made by Awake, SetUpCamera and
        // PauseTraining.
        SetUpDefaultCamera();
        SetUpDefaultActorValidation();
        Time.timeScale = 1f;
        AudioManager.instance.StopMusic();
        // Clearing these static delegates stops this scene's handlers from being called by a later
        // training.
        OnTrainingStart = null;
        OnWaveStart = null;
        OnTrainingEnd = null;
    }

    protected virtual void Start()
    {
        // The brain is chosen before the properties, result data and HUD are set up.
        InitializeBrainModules();
        PlayTrainingMusic();
        LoadTrainingProperties();
        InitializeResultData();
        InitializeHUD();
        CursorController.instance.DefineDefaultCursor(CursorSprite.Default);
        _brainRunner.OnTrainingStart();
        // Set last, so cvv stays None until here and Update calls no state method before then.
        cvv = TrainingState.Start;
    }

    protected virtual void LoadTrainingProperties()
    {
        var trainingData = TrainingConfig.GetCurrentTrainingData();
        SpellSlotsHandler.ConfigureSpellSlots(trainingData.trainingTitle.summonerSpellsFlags);
        var trainingKey = trainingData.trainingTitle.trainingKey;
        // as gives null when the level asset is not a TrainingParentSO, and that null is then
        // passed to the setters.
        var levelSO = trainingData.levelSO as TrainingParentSO;
        _isSurvival = EasingUtil.IsSurvival(trainingKey);
        var taskMode = EasingUtil.GetTaskMode(trainingKey);
        // Task modes other than TRAINING and SURVIVAL call neither setter.
        switch (taskMode)
        {
            case TaskModes.TRAINING:
                SetTrainingProperties(levelSO);
                break;
            case TaskModes.SURVIVAL:
                SetSurvivalProperties(levelSO);
                break;
        }
    }

    protected virtual void Update()
    {
        switch (cvv)
        {
            case TrainingState.Start:
                UpdateStartState();
                break;
            case TrainingState.Training:
                UpdateTrainingState();
                break;
            case TrainingState.End:
                UpdateEndState();
                break;
        }

        // Checked after the state update, so a switch away from Training during this frame skips
        // the tick.
        if (cvv == TrainingState.Training)
        {
            _brainRunner.Tick(Time.deltaTime);
        }
    }

    protected void SetResults(ResultData _resultData)
    {
        // Later calls return here, so results are saved and shown at most once per instance.
        if (_resultsSubmitted)
        {
            return;
        }
        _resultsSubmitted = true;

        _resultData.movementSystem = _wasdUsed ? "WASD" : "Mouse";
        // Stops later key-map events from changing _wasdUsed once the movement system is recorded.
        InputManager.OnKeyMapLoaded -= OnInputSettingsChanged;

        _resultData.Timestamp = DateTime.Now;
        _resultData.trainingSource = TrainingConfig.GetCurrentTrainingData()?.trainingSource ?? default(TrainingSource);
        bool isSurvival = EasingUtil.IsSurvival(_resultData.trainingTitle.trainingKey);
        // Survival uses the timer's seconds, or the whole seconds since _timeAtStart when there is
        // no timer. Other modes report the configured duration. Example: no timer, start at 12.3 s
        // and now 97.9 s gives 85.
        _resultData.trainingTime = isSurvival ? ((_timer != null) ? _timer.Seconds : (int)(Time.time - _timeAtStart)) : _trainingDuration;

        bool useBrain = UseBrainSystem && _brainRunner.CurrentResult != null;

        // Persist the player's Core Ops loadout BEFORE OnTrainingEnd —
        // building the leaderboard score needs the saved per-map prefs
        // already on disk so the submitted breakdown mirrors what Play
        // showed.
        if (useBrain)
        {
            var modularResult = _brainRunner.CurrentResult;
            modularResult.trainingTitle = _resultData.trainingTitle;
            modularResult.level = _resultData.level;
            modularResult.trainingTime = _resultData.trainingTime;
            modularResult.trainingSource = _resultData.trainingSource;
            modularResult.movementSystem = _resultData.movementSystem;
            modularResult.Timestamp = _resultData.Timestamp;
            modularResult.SaveChampionData(TrainingConfig.GetCurrentTrainingData().championSO);
        }

        // All score-producing modules run here — at training close — so
        // their finalisation sees the full training.
        _brainRunner.OnTrainingEnd();

        // With the brain, its result replaces the passed data and carries the metadata copied
        // above. Otherwise the passed result computes its own score.
        if (useBrain)
        {
            _resultData = _brainRunner.CurrentResult;
        }
        else
        {
            _resultData.CalculateScore();
        }

        // Negative scores are clamped to 0.
        if (_resultData.score < 0)
            _resultData.score = 0;

        // Without a brain the results are always shared.
        bool shareResults = Brain == null || Brain.shareResults;

        // One-time pre-training Firestore fetch, consumed now only if it has
        // already finished. A finished fetch with no entry gives a score of -1.
        if (_previousBest != null && _previousBest.IsCompleted)
        {
            _resultData.previousBest      = _previousBest.Result;
            _resultData.previousBestScore = _previousBest.Result?.score ?? -1;
        }

        // Stays a completed task when nothing is saved, so ShowResults always receives a task.
        Task saveTask = Task.CompletedTask;
        if (PlayerDB.userData != null && shareResults)
        {
            saveTask = PlayerDB.SaveResults(_resultData);
        }
        else
        {
            Debug.LogWarning($">>> [SetResults] Results NOT published — userDataLoaded={PlayerDB.userData != null}, " +
                             $"shouldShareResults={shareResults}. (userData is null when the training is launched " +
                             "without logging in / not through StartupScene.)");
        }

        // The order is final-results listeners, then OnTrainingEnd, then the results display, then
        // the training data's completion callback.
        OnTrainingFinalResults?.Invoke(_resultData);
        OnTrainingEnd?.Invoke();
        _displayResults.ShowResults(_resultData, saveTask);
        TrainingConfig.GetCurrentTrainingData().OnTrainingCompleted?.Invoke(_resultData);
    }

    protected void PlayTrainingMusic()
    {
        var trainingData = TrainingConfig.GetCurrentTrainingData();
        // Warmup plays clip 1, both Microgame tasks play clip 2, and any other task leaves the
        // music unchanged.
        switch (trainingData.trainingTitle.trainingTaskV2)
        {
            case TrainingTaskV2.Warmup:
                AudioManager.instance.PlayClipMusic(1);
                break;

            case TrainingTaskV2.Microgame:
            case TrainingTaskV2.MicrogamePro:
                AudioManager.instance.PlayClipMusic(2);
                break;
        }
    }

    void SetUpDefaultActorValidation()
    {
        ActorsTargetValidation.ResetActorValidation();
    }

    public virtual void PauseTraining()
    {
        // Scaled time stops, so the brain tick gets a zero Time.deltaTime and WaitForSeconds
        // coroutines stall until ResumeTraining.
        Time.timeScale = 0;
    }

    public virtual void ResumeTraining()
    {
        Time.timeScale = 1;
    }

    protected virtual void SetUpCamera()
    {
        //Basic training configuration. Can be overridden in derived classes if needed
        Camera mainCamera = CameraController.MainCamera;
        mainCamera.transform.localPosition = new Vector3(0, 0, -10);
        mainCamera.transform.localEulerAngles = new Vector3(0, 0, 0);
        mainCamera.orthographic = true;
        mainCamera.orthographicSize = 5;
        mainCamera.cullingMask = LayerMask.NameToLayer("Everything");
    }

    protected void SetUpDefaultCamera()
    {
        // Null-checked because this also runs from OnDestroy, when the camera may already be gone.
        Camera mainCamera = CameraController.MainCamera;
        if (mainCamera == null)
        {
            return;
        }

        mainCamera.transform.position = new Vector3(0, 0, -10);
        mainCamera.transform.localEulerAngles = new Vector3(0, 0, 0);
        mainCamera.orthographic = false;
        mainCamera.fieldOfView = 60;
        mainCamera.cullingMask = LayerMask.GetMask("Default", "TransparentFX", "Ignore Raycast", "Water", "Selection", "Indicator");
    }

    protected void InitializeWasdTracking()
    {
        
        // Needed for WASD tracking and for the survival-time fallback. SetResults removes the
        // subscription added here.
        _timeAtStart = Time.time;
        _wasdUsed = false;
        InputManager.OnKeyMapLoaded += OnInputSettingsChanged;
        StartCoroutine(CheckInitialWasdCoroutine());
    }

    protected IEnumerator CheckInitialWasdCoroutine()
    {
        // WaitForSeconds uses scaled time, so a pause lengthens the grace period.
        yield return new WaitForSeconds(WASD_GRACE_PERIOD);

        Debug.Log($">>> WASD Tracking: Grace Period Ended at {Time.time}. Checking Status...");

        // Reads PlayerDB.userData directly, so tracking expects a loaded user. A setting that is
        // on when the grace period ends counts as used.
        bool wasdEnabled = PlayerDB.userData.settings.UseWASDMovement;
        if (wasdEnabled)
        {
            Debug.Log(">>> WASD Tracking: Detected WASD Active after grace period.");
            _wasdUsed = true;
        }
    }

    protected void OnInputSettingsChanged()
    {
        float timeElapsed = Time.time - _timeAtStart;
        bool wasdEnabled = PlayerDB.userData.settings.UseWASDMovement;

        // Changes inside the first WASD_GRACE_PERIOD seconds are ignored here, and the coroutine
        // covers a setting turned on early that is still on at the end. Example: turned on at 3 s
        // and off at 4 s is never counted.
        if (timeElapsed > WASD_GRACE_PERIOD && wasdEnabled)
        {
            _wasdUsed = true;
        }
    }
}
