/*
 * Builds the loading screen for a training from its task colour, title, task, mode, level,
 * difficulty and key-point texts, plus a loading bar that the manager feeds. After
 * SetNewSceneReadyToLoad it blinks a localized continue prompt and waits for a key or a background
 * click, which raises OnChangeSceneEvent once. TransitionOut fades the parent CanvasGroup over
 * about one second of unscaled time and then raises OnTransitionEnd. While the component is
 * enabled, the cursor controller's confine handler is attached to the change event, so the cursor
 * is confined at the moment the player continues.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class TrainingSceneLoader : MonoBehaviour, ISceneLoader
{
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private BackgroundsByTaskSO _backgrounds;
    [SerializeField] Image[] _imagesToColorByTask;
    [SerializeField] TMP_Text[] _textsToColorByTask;
    [SerializeField] TMP_Text _trainingTitleTMP;
    [SerializeField] TMP_Text _trainingTaskTMP;
    [SerializeField] TMP_Text _trainingModeTMP;
    [SerializeField] TMP_Text _trainingLevelTMP;

    [SerializeField] GameObject dificultyPanel;

    public TextMeshProUGUI difficultiesTMP, keyPointsTMP, continueTMP;
    public GameObject tutorialToggle;
    public LinealSlider loadingBar;

    bool _readyToChange;

    public event Delegates.VoidVoidDelegate OnChangeSceneEvent;
    public event Delegates.VoidVoidDelegate OnTransitionEnd;

    #region Monobehaviour Functions
    private void Update()
    {
        if (!Input.anyKeyDown) return;

        // Escape, or Tab while Alt is held, is ignored so that switching windows does not
        // continue; Tab on its own still continues here.
        if (Input.GetKeyDown(KeyCode.Escape) ||
            (Input.GetKeyDown(KeyCode.Tab) &&
            (Input.GetKey(KeyCode.LeftAlt) ||
            Input.GetKey(KeyCode.AltGr) ||
            Input.GetKey(KeyCode.RightAlt))))
            return;

        // Left and right clicks are left to the background EventTrigger, which goes through the
        // same OnLoadTrainingScene check.
        if (Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1))
            return;

        OnLoadTrainingScene();
    }
    private void OnEnable()
    {
        // OnLoadTrainingScene sets the event to null after firing it, which also drops this
        // subscription.
        OnChangeSceneEvent += CursorController.instance.SetConfinedCursorState;
    }
    private void OnDisable()
    {
        OnChangeSceneEvent -= CursorController.instance.SetConfinedCursorState;
    }
    #endregion

    public void Initialize()
    {
        loadingBar.Value = 0f;
        continueTMP.text = "";

        TrainingConfigData trainingData = TrainingConfig.GetCurrentTrainingData();
        TrainingKey taskKey = trainingData.trainingTitle.trainingKey;

        // Apply task color to background and UI elements
        Color taskColor = ColorPalette.GetTaskColor(trainingData.trainingTitle.trainingTaskV2);
        ApplyTaskColorToUI(taskColor);

        // Training title, task and mode
        _trainingTitleTMP.text = LocalizationManager.instance.GetLocalizedValue("COMMON.TRAINING_" + EasingUtil.GetBaseTrainingKey(taskKey).ToString().ToUpper());
        _trainingTaskTMP.text = EasingUtil.GetTrainingTaskName(trainingData.trainingTitle.trainingTaskV2).ToUpper();
        _trainingModeTMP.text = EasingUtil.GetTaskModeName(taskKey).ToUpper();

        // Training level
        if (trainingData.trainingTitle.HasLevels)
        {
            _trainingLevelTMP.text = $"{LocalizationManager.instance.GetLocalizedValue("COMMON.ABBREVIATED_LEVEL").ToUpper()} {trainingData.level}";
        }
        else
        {
            // Hides the whole parent group of the level text, not just the text.
            _trainingLevelTMP.transform.parent.gameObject.SetActive(false);
        }

        // Test trainings hide the difficulty panel. Survival keys are mapped to their base
        // training key, so they share its localized texts.
        if (trainingData.trainingTitle.trainingTask != TrainingTask.Test)
        {
            if (EasingUtil.IsSurvival(taskKey))
                difficultiesTMP.text = LocalizationManager.instance.GetLocalizedValue($"LOADING.ABOUT_{EasingUtil.GetTrainingKeyFromSurvival(taskKey)}_DIFFICULTIES");
            else
                difficultiesTMP.text = LocalizationManager.instance.GetLocalizedValue($"LOADING.ABOUT_{taskKey}_DIFFICULTIES");
        }
        else
        {
            dificultyPanel.SetActive(false);
        }

        if (EasingUtil.IsSurvival(taskKey))
        {
            keyPointsTMP.text = LocalizationManager.instance.GetLocalizedValue($"LOADING.ABOUT_{EasingUtil.GetTrainingKeyFromSurvival(taskKey)}_KEYPOINTS");

        }
        else
        {
            keyPointsTMP.text = LocalizationManager.instance.GetLocalizedValue($"LOADING.ABOUT_{taskKey}_KEYPOINTS");
        }
        // Shown only when the tutorial is already done, so the player can opt back into it.
        tutorialToggle.SetActive(TutorialManager.IsTrainingTutorialDone(taskKey));
    }
    private void ApplyTaskColorToUI(Color taskColor)
    {
        // Apply color to image elements
        foreach (var image in _imagesToColorByTask)
        {
            image.color = taskColor;
        }

        // Apply color to text elements
        foreach (var text in _textsToColorByTask)
        {
            text.color = taskColor;
        }
    }

    public void SetNewSceneReadyToLoad()
    {
        _readyToChange = true;
        StartCoroutine(BlinkContinueText());
    }

    public void TransitionOut()
    {
        StartCoroutine(FadeOff());
    }

    private IEnumerator FadeOff()
    {
        float progress = 0f;
        var cg = transform.parent.GetComponent<CanvasGroup>();

        do
        {
            // Progress advances with unscaled time, so the fade lasts about one second even when
            // the time scale is zero.
            cg.alpha = 1.0f - (EasingUtil.CubicEasing(progress * 2f));

            yield return null;
            progress += Time.unscaledDeltaTime;
        } while (progress < 1f);

        OnTransitionEnd?.Invoke();
    }

    IEnumerator BlinkContinueText()
    {
        float progress = 0f;
        float direction = 1f;
        Color color = continueTMP.color;
        color.a = 0f;
        // The prompt object stays active and only its text is filled in here, starting fully
        // transparent.
        continueTMP.text = LocalizationManager.instance.GetLocalizedValue("COMMON.PRESS_CONTINUE");
        while (true)
        {
            color.a = EasingUtil.CubicEasing(progress);
            continueTMP.color = color;

            yield return null;
            // Advances with scaled time; the direction flips when the eased alpha leaves the 0 to
            // 1 range, which gives a back-and-forth blink that never ends on its own.
            progress += Time.deltaTime * direction;

            if (color.a > 1f)
            {
                progress = 1f;
                direction = -1f;
            }
            else if (color.a < 0f)
            {
                progress = 0f;
                direction = 1f;
            }
        }
    }

    public void OnTutorialChange(bool isOn)
    {
        TrainingConfig.GetCurrentTrainingData().hasToPlayTutorial = isOn;
        Debug.Log($">>>Changed Tutorial. Has to play tutorial? -> {TrainingConfig.GetCurrentTrainingData().hasToPlayTutorial}");

        // Also reports the toggle state to analytics as activated or deactivated.
        AnalyticsUg.SetObjectState("loading_screen_tutorial_toggle", isOn ? "activated" : "deactivated");
    }
    public void OnLoadTrainingScene()
    {
        // Works only after SetNewSceneReadyToLoad, and the event is cleared after invoking, so
        // repeated input fires it only once.
        if (_readyToChange)
        {
            OnChangeSceneEvent?.Invoke();
            OnChangeSceneEvent = null;
        }
    }
    public void SetBackgroundTrigger(EventTrigger eventTrigger)
    {
        var clickEntry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };

        clickEntry.callback.AddListener((data) => { OnLoadTrainingScene(); });

        eventTrigger.triggers.Add(clickEntry);
    }
    public void LoadingProgress(float value)
    {
        // The manager sends values from 0 to 1 while the bar works from 0 to 100; for example,
        // 0.55 becomes 55.
        loadingBar.Value = value * 100f;
    }

    public void OnBackToMainMenu()
    {
        // LoadScene in its default single mode replaces every loaded scene, this one included.
        SceneManager.LoadScene("MainScene");
    }

}
