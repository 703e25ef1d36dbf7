/*
 * Runs the results screen. On enable it blocks champion input, stops music, closes popups and
 * tells the level callback matching the training source. SetResultData themes the screen by task
 * and evaluates the level progression once, storing the outcome. A change applies to the training
 * config at once, except a level down in a user-selected training, which waits for
 * OnPlaySelectedLevel. While the progression track animates, the footer buttons are hidden; when
 * it finishes they return and the callback is told. Each footer action records an analytics
 * decision before it leaves, retries, reloads or moves on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ResultsCanvas : MonoBehaviour
{
    [SerializeField, Header("Background")]
    private Image _backgroundImage;
    [SerializeField]
    private BackgroundsByTaskSO _backgrounds;

    [Header("Colorize UI")]
    [SerializeField] private Image[] _imagesToColorByTask;
    [SerializeField] private TMP_Text[] _textsToColorByTask;

    [Header("Footer Buttons")]
    public Button exitButton;
    public Button retryButton;
    public Button nextTrainingButton;
    [Header("Progression")]
    [SerializeField]
    private ResultsProgressionTrack _progressionTrack;
    [SerializeField]
    private float _footerFadeDuration = 0.25f;

    [Header("Only Reference")]
    public TrainingResultsDisplayer trainingResultsDisplayer;
    public SpriteListSO avatarSpriteList;

    private ResultData _resultData;
    /// <summary>
    /// Stays null until a progression is evaluated or forced. Once it is set, ApplyProgression
    /// replays it instead of evaluating again, so the analytics and the config change run only once
    /// per result.
    /// </summary>
    private TrainingProgressionOutcome? _progressionOutcome;
    /// <summary>
    /// Records whether the footer was last made visible, which SetFooterVisible uses to choose
    /// between a fade and an instant hide.
    /// </summary>
    private bool _footerRevealed;

    public ResultData Data => _resultData;
    public TrainingProgressionOutcome? ProgressionOutcome => _progressionOutcome;

    private void Awake()
    {
        if (ScreenManager.instance)
        {
            ScreenManager.instance.AddCanvasScaler(GetComponent<CanvasScaler>());
        }

        // We add here onclick listeners in order to avoid modifying component references in prefabs.
        exitButton.onClick.AddListener(OnExit);
        retryButton.onClick.AddListener(OnRetry);
        nextTrainingButton.onClick.AddListener(OnNextTraining);
    }

    private void OnDestroy()
    {
        if (ScreenManager.instance)
        {
            ScreenManager.instance.RemoveCanvasScaler(GetComponent<CanvasScaler>());
        }
    }

    private void OnEnable()
    {
        CustomSaveSession.Push();

        if (MobaTrainingParent.GetChampionPlayer() != null)
        {
            MobaTrainingParent.GetChampionPlayer().DisableInput();
        }

        AudioManager.instance.StopMusic();

        // close any active settings window
        SettingsPopUpHandler settingsPopUpHandler = FindObjectOfType<SettingsPopUpHandler>();
        settingsPopUpHandler?.gameObject.SetActive(false);

        PopupsManager.instance.Clear();

        CursorController.instance.SetCursor(CursorSprite.Windows);

        // The next-training button only shows when TrainingConfig reports multiple trainings.
        nextTrainingButton.gameObject.SetActive(TrainingConfig.HasMultipleTrainings());

        // The callback can be null when no component on this object matches the current training
        // source.
        GetResultsLevelCallback()?.OnResultsOpened(TrainingConfig.GetCurrentTrainingData());
    }

    private void Update()
    {
        // Forcing needs both the TrainingProgression flag and a training that uses progression. Up
        // is checked first, so a frame with both arrows pressed only steps up.
        if (!TrainingProgression.CanForceLevels)
        {
            return;
        }
        if (!CanChangeLevels())
        {
            return;
        }

        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.UpArrow))
        {
            ApplyForcedProgression(1);
            return;
        }
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.DownArrow))
        {
            ApplyForcedProgression(-1);
        }
    }

    public void SetResultData(ResultData resultData)
    {
        _resultData = resultData;
        ChangeBackground();
        ApplyTaskColorToUI();
        // Without progression the track is hidden and ApplyProgression returns early. The footer
        // is then left as it is, and no callback hears of any outcome.
        if (_progressionTrack != null && !CanChangeLevels())
        {
            _progressionTrack.Hide();
        }
        ApplyProgression();
    }

    private void ChangeBackground()
    {
        _backgroundImage.sprite = _backgrounds.GetBackground(_resultData.trainingTitle.trainingTaskV2);
    }

    // Tints the registered images and texts with the current training's task color.
    private void ApplyTaskColorToUI()
    {
        Color taskColor = ColorPalette.GetTaskColor(_resultData.trainingTitle.trainingTaskV2);
        foreach(var image in _imagesToColorByTask)
        {
            image.color = taskColor;
        }

        foreach (var text in _textsToColorByTask)
        {
            text.color = taskColor;
        }
    }

    private void ApplyProgression()
    {
        if (_resultData == null || !CanChangeLevels())
        {
            return;
        }
        if (_progressionOutcome.HasValue)
        {
            PresentProgression(_progressionOutcome.Value);
            return;
        }

        TrainingConfigData configData = TrainingConfig.GetCurrentTrainingData();
        // The evaluation uses the score, the level just played and the highest unlocked level as
        // stored before any change.
        TrainingProgressionOutcome outcome = TrainingProgression.Evaluate(
            _resultData.score, _resultData.level, configData.highestUnlockedLevel);
        AnalyticsUg.TrainingProgressed(configData, outcome, _resultData.score);

        RecordProgression(outcome);
    }

    // Debug only: shift+up/down steps the progression by `delta`, starting from the
    // last applied selected level, or the played level when none was applied yet.
    private void ApplyForcedProgression(int delta)
    {
        TrainingConfigData configData = TrainingConfig.GetCurrentTrainingData();
        int baseSelected = _progressionOutcome?.newSelectedLevel ?? _resultData.level;
        RecordProgression(TrainingProgression.Step(
            _resultData.level, baseSelected, configData.highestUnlockedLevel, delta));
    }

    private void RecordProgression(TrainingProgressionOutcome outcome)
    {
        _progressionOutcome = outcome;
        // A level down in a user selected training waits for the user's confirmation;
        // every other change applies immediately.
        if (outcome.Changed && !DefersLevelDown(outcome))
        {
            // Outcomes with no change are still stored and presented, so the callback also hears
            // about them.
            TrainingConfig.GetCurrentTrainingData().ApplyProgression(outcome);
        }
        PresentProgression(outcome);
    }

    private void PresentProgression(TrainingProgressionOutcome outcome)
    {
        AResultsLevelCallback callback = GetResultsLevelCallback();
        if (_progressionTrack == null)
        {
            callback?.OnProgressionApplied(outcome);
            return;
        }

        // A deferred level down keeps the previous selected level on the track
        // until the user confirms it.
        TrainingProgressionOutcome effective = DefersLevelDown(outcome)
            ? new TrainingProgressionOutcome(outcome.completedLevel, outcome.previousSelectedLevel,
                outcome.previousSelectedLevel, outcome.previousHighestUnlockedLevel,
                outcome.newHighestUnlockedLevel)
            : outcome;

        // Hiding the footer before the animation and showing it only in the completion callback
        // keeps the player from leaving or retrying mid-animation.
        SetFooterVisible(false);
        // The callback gets the real outcome, not the substitute shown on the track.
        _progressionTrack.Present(_resultData, effective, () =>
        {
            SetFooterVisible(true);
            callback?.OnProgressionApplied(outcome);
        });
    }

    private static bool DefersLevelDown(TrainingProgressionOutcome outcome)
    {
        // Any other training source applies a level down at once in RecordProgression.
        return outcome.LeveledDown && TrainingConfig.GetCurrentTrainingData().trainingSource == TrainingSource.UserSelected;
    }

    private void SetFooterVisible(bool visible)
    {
        // Fade when showing, or when hiding a footer that was already revealed;
        // otherwise hide it at once.
        bool fade = visible || _footerRevealed;
        // Example: the first hide, before any reveal, sets alpha to 0 at once, while a hide after
        // a reveal fades out.
        _footerRevealed = visible;
        Button[] footerButtons = { exitButton, retryButton, nextTrainingButton };
        foreach (Button button in footerButtons)
        {
            if (!button.TryGetComponent(out CanvasGroup group))
            {
                group = button.gameObject.AddComponent<CanvasGroup>();
            }
            group.DOKill();
            // Interactivity and raycasts switch immediately, so hidden buttons stop taking clicks
            // even while they are still fading.
            group.interactable = visible;
            group.blocksRaycasts = visible;
            if (fade)
            {
                group.DOFade(visible ? 1f : 0f, _footerFadeDuration)
                    .SetUpdate(true).SetLink(button.gameObject);
            }
            else
            {
                group.alpha = 0f;
            }
        }
    }

    private AResultsLevelCallback GetResultsLevelCallback()
    {
        AResultsLevelCallback[] levelCallbacks = GetComponents<AResultsLevelCallback>();

        TrainingConfigData currentTrainingData = TrainingConfig.GetCurrentTrainingData();

        // Weekly and evaluation routines map to their own callback types, and every other source
        // uses the standard one. FirstOrDefault yields null if no component matches.
        return currentTrainingData.trainingSource switch
        {
            TrainingSource.WeeklyRoutine => levelCallbacks.FirstOrDefault(levelCallback =>
                levelCallback.Type == AResultsLevelCallback.ResultsCallbackType.RoutineTraining),
            TrainingSource.EvaluationRoutine => levelCallbacks.FirstOrDefault(levelCallback =>
                levelCallback.Type == AResultsLevelCallback.ResultsCallbackType.EvaluationTraining),
            _ => levelCallbacks.FirstOrDefault(levelCallBack =>
                levelCallBack.Type == AResultsLevelCallback.ResultsCallbackType.StandardTraining)
        };
    }

    private bool CanChangeLevels()
    {
        return TrainingProgression.AppliesTo(TrainingConfig.GetCurrentTrainingData());
    }

    public void OnExit()
    {
        AnalyticsUg.TaskAfterwardsDecision(TaskFinishedState.exit, _resultData.score, CanChangeLevels());
        // The training list is cleared before the scene loads, here and in OnBackToLogIn.
        TrainingConfig.ClearTrainingList();
        SceneManager.LoadScene("MainScene");
    }

    public void OnBackToLogIn()
    {
        AnalyticsUg.TaskAfterwardsDecision(TaskFinishedState.exit, _resultData.score, CanChangeLevels());
        TrainingConfig.ClearTrainingList();
        SceneManager.LoadScene("StartupScene");
    }

    public void OnRetry()
    {
        AnalyticsUg.TaskAfterwardsDecision(TaskFinishedState.retry, _resultData.score, CanChangeLevels());
        TrainingLoader.RestartTraining();
    }

    // Plays the level the track selected, applying a deferred level down first.
    public void OnPlaySelectedLevel()
    {
        // Does nothing when no outcome was recorded, as with trainings where progression doesn't
        // apply.
        if (!_progressionOutcome.HasValue)
        {
            return;
        }
        TrainingProgressionOutcome outcome = _progressionOutcome.Value;
        // Any outcome that isn't a level down is reported as a level up, including one with no
        // level change.
        AnalyticsUg.TaskAfterwardsDecision(
            outcome.LeveledDown ? TaskFinishedState.levelDown : TaskFinishedState.levelUp,
            _resultData.score, CanChangeLevels());
        if (DefersLevelDown(outcome))
        {
            // The deferred level down is applied only here, so exiting or retrying instead never
            // applies it.
            TrainingConfig.GetCurrentTrainingData().ApplyProgression(outcome);
        }
        // The new selected level is set before ReloadTraining, so the reload plays that level.
        TrainingConfig.GetCurrentTrainingData().SetLevel(outcome.newSelectedLevel);
        TrainingLoader.ReloadTraining();
    }

    public void OnNextTraining()
    {
        AnalyticsUg.TaskAfterwardsDecision(TaskFinishedState.nextTask, _resultData.score, CanChangeLevels());
        TrainingLoader.LoadNextTraining();
    }
}
