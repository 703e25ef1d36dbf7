/*
 * Shared base for training HUDs. Awake indexes each child HUDElement by score type, keeping the
 * first element per type and hiding all of them except the timer and, in survival trainings, the
 * lives counter. Trainings then show, update and hide score elements by ScoreType flags, hook a
 * timer to the mm:ss clock, and run an optional skippable countdown that raises OnCountdownEnd.
 * Start applies the saved HUD scale through the subclass's Resize and then refreshes key binding
 * labels, so subclasses that override Awake or Start call the base versions to get the dictionary
 * and scale set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class HUDControllerParent : MonoBehaviour
{
    /// <summary>
    /// Bounds of the HUD scale; GetHUDScale maps the 0 to 100 user setting linearly between them.
    /// </summary>
    private const float MIN_HUD_SIZE = 0.33f;
    private const float MAX_HUD_SIZE = 0.7f;

    /// <summary>
    /// Maps each score type to its element. It is filled once in Awake, and the indexers below
    /// throw KeyNotFoundException for a type that has no element.
    /// </summary>
    protected Dictionary<ScoreType, HUDElement> _HUDElementsDictionary;

    [SerializeField] protected List<RectTransform> _panelsList;

    /// <summary>
    /// True for survival trainings; it decides whether lives are shown and whether Error scores are
    /// skipped.
    /// </summary>
    protected bool _isSurvival;

    [Header("Countdown")]
    [Space(10)]
    public TMP_Text countdownText;
    public TMP_Text countdownSkipText;

    /// <summary>
    /// Seconds still to show; the countdown coroutine decrements it and GetCurrentCountdownSeconds
    /// exposes it.
    /// </summary>
    protected int _currentCountdownSeconds = 0;
    private Coroutine _countdownCoroutine;
    public Delegates.VoidVoidDelegate OnCountdownEnd;

    protected virtual void Awake()
    {
        _isSurvival = EasingUtil.IsSurvival(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey);
        _HUDElementsDictionary = new Dictionary<ScoreType, HUDElement>();
        // The true argument includes inactive children, so elements disabled in the scene are
        // still indexed.
        var huds = GetComponentsInChildren<HUDElement>(true);

        foreach (HUDElement hud in huds)
        {
            // TryAdd keeps the first element for each score type; a later element with the same
            // type is logged and disabled. Either way, every element starts hidden.
            if (!(_HUDElementsDictionary.TryAdd(hud.scoreType, hud)))
            {
                Debug.LogWarning(String.Format(">>>HUDControllerParent: HUD Element is already added and would be repeated. Disabling duplicated score type: {0}", hud.scoreType));
                hud.gameObject.SetActive(false);
            }
            else
            {
                hud.gameObject.SetActive(false);
            }
        }
        // Only the timer is visible by default; lives show only in survival mode.
        if (_HUDElementsDictionary.ContainsKey(ScoreType.Timer)) _HUDElementsDictionary[ScoreType.Timer].gameObject.SetActive(true);
        if (_HUDElementsDictionary.ContainsKey(ScoreType.Lives)) _HUDElementsDictionary[ScoreType.Lives].gameObject.SetActive(_isSurvival);
    }

    protected virtual void Start()
    {
        // Example: a saved hudScale of 50 gives Lerp(0.33, 0.7, 0.5) = 0.515, applied to x and y
        // while z stays 1.
        float scale = GetHUDScale(PlayerDB.userData.settings.hudScale);
        Resize(new Vector3(scale, scale, 1));
        UpdateKeyBindingsGraphics();

    }
    

    public void SetParameters(ScoreType scores)
    {
        // Each flag set in scores is shown with its value reset to 0, and its layout is rebuilt at
        // once so surrounding layout groups resize this frame. In survival, the Error element
        // stays hidden.
        foreach (ScoreType score in scores.ListFlags())
        {
            if (score == ScoreType.Error && _isSurvival)
                continue;
            _HUDElementsDictionary[score].gameObject.SetActive(true);
            _HUDElementsDictionary[score].SetValue("0");
            LayoutRebuilder.ForceRebuildLayoutImmediate(_HUDElementsDictionary[score].rectTransform);
        }
    }

    public void RemoveParameters(ScoreType scores)
    {
        foreach (ScoreType score in scores.ListFlags())
        {
            _HUDElementsDictionary[score].gameObject.SetActive(false);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_HUDElementsDictionary[score].rectTransform);
        }
    }

    public void ResetParameters()
    {
        foreach (ScoreType key in _HUDElementsDictionary.Keys)
        {
            _HUDElementsDictionary[key].gameObject.SetActive(false);
        }
    }

    public virtual void UpdateKeyBindingsGraphics(){}

    public static float GetHUDScale(float value)
    {
        // Mathf.Lerp clamps its fraction, so values below 0 give 0.33 and values above 100 give
        // 0.7.
        return Mathf.Lerp(MIN_HUD_SIZE, MAX_HUD_SIZE, value / 100f);
    }

    public void UpdateParameter(ScoreType key, string value)
    {
        _HUDElementsDictionary[key].SetValue(value);
    }


    protected virtual void SetTime(int seconds)
    {
        // The mm format holds only the minutes part of the span, so 75 seconds reads 01:15 and
        // 3700 seconds reads 01:40.
        System.TimeSpan timespan = System.TimeSpan.FromSeconds(seconds);
        string timeString = timespan.ToString(@"mm\:ss");
        _HUDElementsDictionary[ScoreType.Timer].SetValue(timeString);

    }

    public virtual void SetTimer(TimerBase timer)
    {
        // Unity's bool conversion skips a null or destroyed timer; each call adds another SetTime
        // subscription.
        if (timer)
        {
            timer.OnSecondsChange += SetTime;
        }
    }

    public virtual void SetLives(int lives)
    {
        if (_HUDElementsDictionary.ContainsKey(ScoreType.Lives))
        {
            _HUDElementsDictionary[ScoreType.Lives].SetValue(lives.ToString());
        }
    }

    public void ShowCountdown(int time, float countdownSpeed = 1f, bool skippable = false)
    {
        // A countdown text that is still active blocks a new countdown. A finished countdown
        // leaves the text active but empty, so StopCountdown has to run before the next
        // ShowCountdown.
        if (!countdownText.gameObject.activeSelf)
        {
            _currentCountdownSeconds = time;
            countdownText.text = time.ToString();
            countdownText.gameObject.SetActive(true);

            if (skippable) countdownSkipText.gameObject.SetActive(true);

            _countdownCoroutine = StartCoroutine(CountdownCoroutine(countdownSpeed, skippable));
            
        }
    }

    IEnumerator CountdownCoroutine(float countdownSpeed, bool skippable)
    {
        float currentTime = 0;

        // Each outer pass shows one number. currentTime runs from 0 to 1 at countdownSpeed per
        // second, so a speed of 2 shows each number for half a second, and the text scale is 0.5
        // plus the eased value of half that progress.
        while (_currentCountdownSeconds > 0f)
        {
            while (currentTime < 1f)
            {
                float number = 0.5f +  EasingUtil.CubicEasing(currentTime * 0.5f);
                countdownText.transform.localScale = new Vector3(number, number, number);

                yield return null;

                currentTime += Time.deltaTime * countdownSpeed;
                // Pressing Space during a skippable countdown sets the count to 1 and leaves the
                // inner loop, so the decrement below takes it to 0 and the outer loop ends.
                if (skippable && Input.GetKeyDown(KeyCode.Space))
                {
                    _currentCountdownSeconds = 1;
                    break;
                }
            }
            _currentCountdownSeconds--;
            countdownText.text = _currentCountdownSeconds.ToString();
            // Subtracting 1 instead of zeroing keeps the time that ran past 1, so the next number
            // starts slightly advanced and the count does not drift later.
            currentTime--;

            
        }
        countdownText.text = "";

        OnCountdownEnd?.Invoke();
    }

    public void StopCountdown()
    {
        if (_countdownCoroutine != null)
        {
            // Stopping the coroutine here means OnCountdownEnd is not raised for an interrupted
            // countdown.
            StopCoroutine(_countdownCoroutine);
            _countdownCoroutine = null;
        }
        countdownText.gameObject.SetActive(false);
        countdownSkipText?.gameObject.SetActive(false);
    }

    public int GetCurrentCountdownSeconds() => _currentCountdownSeconds;

    public abstract void Resize(Vector3 value);
}
