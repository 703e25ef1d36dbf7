/*
 * Starts screen tutorials when lobby bodies, tests or routine status events fire. The static
 * _currentTutorial allows at most one tutorial to run at a time. OnOpenTutorialCallback is the
 * single entry point: it remembers the requested type, then starts the matching Tutorial unless
 * another is playing, none matches, it is in progress, or it is already done and replay is not
 * forced. Completion returns through the static EndTutorial, which marks and saves
 * screenTutorialsState. Alert icons on the lobby header toggles mark the tutorials not yet done
 * and are cleared when a tutorial starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Maps a tutorial type to the header toggle whose alert icon is on, only for tutorials not yet
    /// done.
    /// </summary>
    private Dictionary<TutorialType, MenuItemToggle> _iconsList = new ();
    private static Tutorial _currentTutorial;

    /// <summary>
    /// Last requested type, kept so the footer button can replay it; _MAX means none has been
    /// requested.
    /// </summary>
    private TutorialType _currentTutorialTypeToTrigger = TutorialType._MAX;

    public Tutorial[] tutorials;
    public GameObject iconPrefab;
    public static bool[] screenTutorialsState = new bool[8];
    public static bool[] trainingTutorialsState = new bool[88];

    private LobbyHeaderController _lobbyHeaderController;

    void Awake()
    {
        MainBodyManager.OnMainBodyOpened += OnOpenMainTutorial;
        TrainingBodyManager.OnTrainingBodyOpened += OnOpenTrainingTutorial;
        StatisticsBodyManager.OnStatisticsOpened += OnOpenStatisticsTutorial;
        VideoGuidesBodyManager.OnVideoGuidesBodyOpened += OnOpenVideoGuidesTutorial;
        TestsBody.OnTestsBodyOpened += OnOpenTestsTutorial;
        TailoredRoutineManager.OnTailoredRoutineStatusChanged += OnOpenRoutineTutorial;

        // The listener is set up here so that a routine becoming ready records a pending trigger,
        // which Start consumes on a later scene load.
        TutorialRoutinesListener.Initialize();
        
        _lobbyHeaderController = FindObjectOfType<LobbyHeaderController>();
    }

    void OnDestroy()
    {
        MainBodyManager.OnMainBodyOpened -= OnOpenMainTutorial;
        TrainingBodyManager.OnTrainingBodyOpened -= OnOpenTrainingTutorial;
        StatisticsBodyManager.OnStatisticsOpened -= OnOpenStatisticsTutorial;
        VideoGuidesBodyManager.OnVideoGuidesBodyOpened -= OnOpenVideoGuidesTutorial;
        TestsBody.OnTestsBodyOpened -= OnOpenTestsTutorial;
        TailoredRoutineManager.OnTailoredRoutineStatusChanged -= OnOpenRoutineTutorial;
    }

    void Start()
    {
        InstantiateIcons();
        
        // TutorialTriggerData is static and survives scene loads, so a trigger set earlier runs
        // once here and is then cleared.
        if (TutorialTriggerData.ShouldTriggerTutorial)
        {
            OnOpenTutorialCallback(TutorialTriggerData.TutorialToTrigger);
            TutorialTriggerData.Clear();
        }
    }

    void Update()
    {
        // A click advances the tutorial only while its own popup is the current one, so clicks on
        // other popups above it do not count.
        if (_currentTutorial && Input.GetKeyDown(KeyCode.Mouse0))
        {
            if (PopupsManager.instance.currentPopup == _currentTutorial.GetCurrentTutorialPopup())
            {
                _currentTutorial.OnClick();
            }
        }

        // Holding left Control and pressing F9 resets every tutorial and reloads the scene, but
        // only when the user's permission value equals 99. userData is read only after both keys
        // match.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.F9)
                                              && PlayerDB.userData.permission == 99)
        {
            ResetTutorials();
            ReloadMainScene();
        }
    }

    public static bool IsInTutorial() => (_currentTutorial != null && _currentTutorial.InProgress);
    public static bool IsTutorialDone(TutorialType tutorialType) => screenTutorialsState[(int)tutorialType];

    /// <summary>
    /// Toggles and tutorials are matched by index, so tutorials must have at least as many entries
    /// as bodyToggles, in the same order. Add throws on a duplicate type, which is why
    /// ResetTutorials removes icons before calling this again.
    /// </summary>
    void InstantiateIcons()
    {
        for (int i = 0; i < _lobbyHeaderController.bodyToggles.Length; i++)
        {
            _lobbyHeaderController.bodyToggles[i].SetAlertIconState(!tutorials[i].FirstTimeDone);
            
            if(!tutorials[i].FirstTimeDone)
                _iconsList.Add(tutorials[i].type, _lobbyHeaderController.bodyToggles[i]);
        }
    }

    void RemoveIcon(TutorialType tutorialType)
    {
        foreach (var icon in _iconsList)
        {
            if (icon.Key == tutorialType)
            {
                icon.Value.SetAlertIconState(false);
                // The return right after Remove is required, because continuing the foreach over a
                // modified dictionary would throw.
                _iconsList.Remove(icon.Key);
                return;
            }
        }
    }

    void StartTutorial(Tutorial tutorial)
    {
        tutorial.StartTutorial();
        _currentTutorial = tutorial;

        RemoveIcon(tutorial.type);
    }
    
    /// <summary>
    /// State is saved only the first time a type completes. Only a first completion of
    /// Routine_Evaluation also starts the evaluation routine, and replays do neither.
    /// </summary>
    public static void EndTutorial(Tutorial tutorial)
    {
        var state = tutorial.type;
        var firstTimeDone = !screenTutorialsState[(int)state];
        if (firstTimeDone)
        {
            screenTutorialsState[(int)state] = true;
            PlayerDB.SaveUserTutorials();
        }

        _currentTutorial = null;
        
        if (firstTimeDone && tutorial.type == TutorialType.Routine_Evaluation)
            TailoredRoutineManager.EvaluationRoutine.StartRoutine();
    }

    /// <summary>
    /// Clears each tutorial and its icon, then rebuilds the icons, which all come back on because
    /// every tutorial now reads as not done.
    /// </summary>
    public void ResetTutorials()
    {
        Debug.Log("Resetting Tutorials");
        _currentTutorial = null;
        _currentTutorialTypeToTrigger = TutorialType._MAX;
        
        for (int i = 0; i < tutorials.Length; i++)
        {
            tutorials[i].Reset();
            RemoveIcon(tutorials[i].type);
        }
        
        InstantiateIcons();
    }

    public void ReloadMainScene()
    {
        SceneManager.LoadScene("MainScene");
    }

    /// <summary>
    /// Returns the first tutorial whose type matches, or null when none does.
    /// </summary>
    Tutorial FindTutorial (TutorialType type)
    {
        Tutorial tutorial = null;
        for(int i = 0; i < tutorials.Length; i++)
        {
            if(tutorials[i].type == type)
            {
                tutorial = tutorials[i];
                break;
            }
        }

        return tutorial;
    }

    public void OnOpenTutorialCallback(TutorialType tutorialType, bool ignoreFirstTimeDone = false)
    { 
        // The type is recorded even when one of the checks below refuses to start it.
        _currentTutorialTypeToTrigger = tutorialType;   // We need to keep track of the current Tutorial Type because we might have to restart it later if the user presses on the bullb icon
        
        if (_currentTutorial != null) 
        {
            Debug.LogError($">>>Trying to start tutorial {tutorialType} but theres already a tutorial {_currentTutorial} playing");
            return;
        }

        // Find tutorial
        var tutorial = FindTutorial(tutorialType);
        if (tutorial == null)
        {
            Debug.LogError($">>>Can't find Tutorial {tutorialType}");
            return;
        }
        
        if (tutorial.InProgress)
        {
            Debug.LogError($">>>Tutorial {tutorialType} is already in progress.");
            return;
        }

        // Completed tutorials are skipped unless the caller forces a replay, as the footer button
        // does.
        if (!ignoreFirstTimeDone && tutorial.FirstTimeDone)
        {
            return;
        }
        
        StartTutorial(tutorial);
    }

    public static bool IsTrainingTutorialDone(TrainingKey training)
    {
        return trainingTutorialsState[(int)EasingUtil.GetBaseTrainingKey(training)];
    }
    
    #region Routine Tutorials

    void OnOpenRoutineTutorial(TailoredRoutineManager.Status status)
    {
        if (status == TailoredRoutineManager.Status.EvaluationPending)
        {
            Debug.Log(">>>Should Open Evaluation Tutorial!");
            OnOpenTutorialCallback(TutorialType.Routine_Evaluation);
        }
    }
    
    #endregion
    
    
    #region Body Tutorials

    void OnOpenMainTutorial() { OnOpenTutorialCallback(TutorialType.Intro); }
    void OnOpenTrainingTutorial() { OnOpenTutorialCallback(TutorialType.Training); }
    void OnOpenStatisticsTutorial() { OnOpenTutorialCallback(TutorialType.Statistics); }
    void OnOpenVideoGuidesTutorial() { OnOpenTutorialCallback(TutorialType.Videoguides); }
    void OnOpenHealthTutorial() { OnOpenTutorialCallback(TutorialType.Health); }
    void OnOpenTestsTutorial() { OnOpenTutorialCallback(TutorialType.Tests); }

    #endregion

    /// <summary>
    /// Replays the last requested tutorial even if it is done. If nothing has been requested, the
    /// type is _MAX and the lookup below normally finds no tutorial and logs an error.
    /// </summary>
    public void OnOpenCurrentScreenTutorial()
    {
        AnalyticsUg.TutorialUiClick("home_footer_tutorial", _currentTutorialTypeToTrigger.ToString());

        if (_currentTutorialTypeToTrigger == TutorialType.Training)
        {
            SetUpTrainingTutorialScreen();
        }
        OnOpenTutorialCallback(_currentTutorialTypeToTrigger, true);
    }

    /// <summary>
    /// Before the training tutorial replays, all trainings are shown and the first Scrollbar found
    /// is moved to 1, one end of its range.
    /// </summary>
    private void SetUpTrainingTutorialScreen()
    {
        var trainingBody = FindObjectOfType<TrainingBodyManager>();

        
        if (!trainingBody)
            return;

        trainingBody.DisplayAllTrainings();
        
        var scrollbar = (trainingBody.gameObject.GetComponentInChildren<Scrollbar>());

        if (scrollbar)
        {
            scrollbar.value = 1;
        }
    }
}
