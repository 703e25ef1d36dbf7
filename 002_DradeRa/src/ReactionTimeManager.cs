/*
 * Drives a reaction-time test as a per-frame state machine and hands the stimulus and the judging
 * of presses to a pluggable ReactionTimeComponent. Each round waits a random delay, asks the
 * component to fire its change, then polls the component's Waiting every frame and times the press
 * in milliseconds. A successful round stores its time and updates the running average on the HUD.
 * An early or wrong press resets the series to round one. After TOTAL_ROUNDS successes in a row
 * and one more key press, the average becomes the score and the results go to SetResults.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class ReactionTimeManager : WarmupTrainingParent
{
    public TextMeshProUGUI topText; // Top Textbox
    public TextMeshProUGUI clickToContinueText; // Bottom Textbox
    public TextMeshProUGUI msText;
    public TextMeshProUGUI keyText;
    public Image testImage; // Circle TestImage

    public Sprite blueTestSprite; // Sphere Up blue Image
    public Sprite greenTestSprite; // Sphere green Image
    public Sprite redTestSprite; // Sphere red Image
    public Sprite msCircleSprite; // Sphere milisecs image

    public Color greenUG; // Color UC Green
    public Color redUG; // Color UC Red

    public GameObject game; // Reference to game subsection
    public GameObject finalResultsPrefab; // Final results panel

    private ResultReactionTimeData _resultData;

    /// <summary>
    /// InitializeResultData sizes the millisecond array from this value, so it must not change
    /// after that call; the series ends when the round index reaches it.
    /// </summary>
    public int TOTAL_ROUNDS = 5;

    public ReactionTimeComponent component;

    private enum State { StartTest, StartRound, WaitingForChange, Waiting, Result, Pause, End }
    private string _topLocalizationKey = "";

    private float _startWaiting;
    private float _elapsedMs;
    private int _reactionTimeAverage;
    private int _roundsId;
    private State state;

    private void OnEnable()
    {
        LocalizationManager.instance.OnChangeLanguage += SetTexts;
    }

    private void OnDisable()
    {
        LocalizationManager.instance.OnChangeLanguage -= SetTexts;
    }

    protected override void Start()
    {
        base.Start();
        _roundsId = 0;

        if (string.IsNullOrEmpty(_topLocalizationKey))
        {
            topText.text = "";
        }
        else
        {
            topText.text = LocalizationManager.instance.GetLocalizedValue(_topLocalizationKey).ToUpper();
        }
        clickToContinueText.gameObject.SetActive(false);

        TrainingParent.OnTrainingStart?.Invoke();

        // The component sets the training title on the result data and returns the first prompt
        // key.
        _topLocalizationKey = component.StartTraining(_resultData);
        topText.text = LocalizationManager.instance.GetLocalizedValue(_topLocalizationKey).ToUpper();

        Initialize();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.MS | ScoreType.Rounds);
        // The round counter is shown one-based, so with the default five rounds, index 0 reads as
        // 1/5.
        _hudController.UpdateParameter(ScoreType.Rounds, $"{_roundsId + 1}/{TOTAL_ROUNDS}");
        _hudController.UpdateParameter(ScoreType.MS, $"{_reactionTimeAverage} ms");
        _hudController.RemoveParameters(ScoreType.Timer);
    }

    protected override void InitializeResultData()
    {
        _resultData = new ResultReactionTimeData();
        _resultData.level = 1;
        _resultData.miliseconds = new int[TOTAL_ROUNDS];
        for (int i = 0; i < TOTAL_ROUNDS; ++i)
        {
            _resultData.miliseconds[i] = 0;
        }
        _resultData.InitializeValues();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo) { }
    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo) { }

    protected override void Update()
    {
        switch (state)
        {
            case State.StartTest:
                state = State.StartRound;
                break;

            case State.StartRound:
                Starting();
                break;

            case State.WaitingForChange:
                // While a popup is open the frame returns before adding time, so the popup's
                // duration does not count toward the random delay.
                if (PopupsManager.instance.currentPopup != null)
                {
                    return;
                }

                _elapsedMs += Time.deltaTime * 1000.0f;
                // Example: with _startWaiting at 2300, the change fires on the first frame where
                // the accumulated time passes 2300 ms.
                if (_elapsedMs > _startWaiting)
                {
                    ChangeData changeData = component.SetChange();
                    if (changeData.changeSprite)
                    {
                        testImage.sprite = msCircleSprite;
                        testImage.color = greenUG;
                        topText.color = greenUG;
                    }

                    // Restarting here makes the measured time run from the stimulus. A component
                    // that returns false leaves the clock running, as the visual variant does
                    // until its target appears.
                    if (changeData.startCounter)
                    {
                        _elapsedMs = 0.0f;
                    }

                    state = State.Waiting;
                }
                else if (InputManager.GetKeysDown(true).Count > 0)
                {
                    // A press before the stimulus counts as too early and, through Mistake,
                    // restarts the series.
                    AudioManager.instance.PlayEffectUp(1);
                    topText.color = redUG;
                    testImage.sprite = redTestSprite;
                    clickToContinueText.gameObject.SetActive(true);
                    _topLocalizationKey = "TRAINING.REACTION_TIME.EARLY";
                    topText.text = LocalizationManager.instance.GetLocalizedValue(_topLocalizationKey).ToUpper();
                    Mistake();
                    state = State.Result;
                }
                break;

            case State.Waiting:
                // While Time.timeScale is zero the frame is skipped entirely, so that time adds
                // nothing to the reaction time.
                if (Time.timeScale == 0.0f)
                {
                    return;
                }

                _elapsedMs += Time.deltaTime * 1000.0f;

                WaitingData waitingData = component.Waiting();
                // A component can restart the clock mid-round, for example when the visual variant
                // launches its target enemy only after some decoys.
                if (waitingData.startCounter)
                {
                    _elapsedMs = 0.0f;
                }

                if (waitingData.roundHasEnded)
                {
                    if (waitingData.isSuccessful)
                    {
                        AudioManager.instance.PlayEffectUp(0);
                        // The index is read before the increment below, so it never goes past
                        // TOTAL_ROUNDS - 1, because Result ends the series once it equals
                        // TOTAL_ROUNDS.
                        _resultData.miliseconds[_roundsId] = (int)_elapsedMs;
                        testImage.sprite = msCircleSprite;
                        testImage.color = greenUG;

                        msText.text = $"{_resultData.miliseconds[_roundsId]}ms";
                        topText.gameObject.SetActive(false);
                        msText.gameObject.SetActive(true);

                        _roundsId++;

                        Average();

                        if (waitingData.changeSprite)
                        {
                            testImage.sprite = msCircleSprite;
                            testImage.color = greenUG;
                            topText.color = greenUG;
                        }
                    }
                    else
                    {
                        AudioManager.instance.PlayEffectUp(1);
                        topText.color = redUG;
                        _topLocalizationKey = waitingData.topLocalizationKey;
                        topText.text = LocalizationManager.instance.GetLocalizedValue(_topLocalizationKey).ToUpper();
                        testImage.color = Color.white;
                        testImage.sprite = redTestSprite;
                        Mistake();
                    }

                    keyText.gameObject.SetActive(false);
                    clickToContinueText.gameObject.SetActive(true);
                    state = State.Result;
                }
                break;

            case State.Result:
                Result();
                break;
        }
    }

    protected override void UpdateStartState() { }
    protected override void UpdateTrainingState() { }
    protected override void UpdateEndState() { }

    private void Starting()
    {
        _topLocalizationKey = component.StartTraining(_resultData);
        topText.text = LocalizationManager.instance.GetLocalizedValue(_topLocalizationKey).ToUpper();

        // The int overload of Random.Range excludes the upper bound, giving a delay of 1000 to
        // 4999 ms.
        _startWaiting = UnityEngine.Random.Range(1000, 5000);
        _elapsedMs = 0.0f;

        state = State.WaitingForChange;
    }

    private void Result()
    {
        // Any key except the system-menu action advances, so opening the menu does not skip past
        // the result.
        if (Input.anyKeyDown && !InputManager.GetKey(KeyAction.evtSysMenu))
        {
            // Mistake zeroes the round index, so reaching this count takes TOTAL_ROUNDS successes
            // with no mistake in between.
            if (_roundsId == TOTAL_ROUNDS)
            {
                _resultData.score = _reactionTimeAverage;
                EndGame();
            }
            else
            {
                _hudController.UpdateParameter(ScoreType.Rounds, $"{_roundsId + 1}/{TOTAL_ROUNDS}");
                Initialize();
                state = State.StartRound;
            }
        }
    }

    private void SetTexts()
    {
        topText.text = LocalizationManager.instance.GetLocalizedValue(_topLocalizationKey).ToUpper();
    }

    /// <summary>
    /// Resets the circle to blue, hides the ms, key and continue texts, and shows the current
    /// prompt in white for a fresh round.
    /// </summary>
    private void Initialize()
    {
        testImage.sprite = blueTestSprite;
        testImage.color = Color.white;
        keyText.gameObject.SetActive(false);
        clickToContinueText.gameObject.SetActive(false);
        topText.color = Color.white;
        topText.text = LocalizationManager.instance.GetLocalizedValue(_topLocalizationKey).ToUpper();
        topText.gameObject.SetActive(true);
        msText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Zeroing the round index discards the series: later successes overwrite the array from index
    /// 0, and Average reads only the entries below the index.
    /// </summary>
    private void Mistake()
    {
        msText.text = "0 ms";
        _roundsId = 0;
    }

    private void Average()
    {
        int averageCount = 0;

        for (int i = 0; i < _roundsId; i++)
        {
            averageCount += _resultData.miliseconds[i];
        }

        // Integer division truncates, so rounds of 300 and 251 ms give 551 / 2 = 275. The index
        // was just incremented, so the divisor is at least 1.
        _reactionTimeAverage = averageCount / _roundsId;

        _hudController.UpdateParameter(ScoreType.MS, _reactionTimeAverage.ToString() + "ms");
    }

    public void BackToMain()
    {
        SceneManager.LoadScene("MainScene");
    }

    private void EndGame()
    {
        game.SetActive(false);
        // Update has no case for End, so the state machine idles once the results are set.
        state = State.End;
        SetResults(_resultData);
    }
}
