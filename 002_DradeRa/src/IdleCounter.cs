/*
 * Shows a draining countdown bar with its seconds label. Play starts it from a FloatProgression,
 * and AddSeconds pushes it back up while the player acts. An alert is toggled when the bar passes
 * half of the current maximum. The component keeps itself disabled whenever it is not counting, so
 * LateUpdate does no work until Play. Opening and closing the settings popup pause and resume it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class IdleCounter : MonoBehaviour {
    public Image stopSecondsImage;
    public TMP_Text stopSecondsText;

    public GameObject alertText;
    private RectTransform _stopSecondsRect;
    
    /// <summary>
    /// Full height of the bar's rect, captured in Awake. The displayed height is this times the
    /// filled fraction.
    /// </summary>
    private float _sizeYMax;

    private FloatProgression _secondsMax = null;
    private float _seconds = 0;
    /// <summary>
    /// Pending time still to be added. While it is positive, each frame adds to the count instead
    /// of draining it.
    /// </summary>
    private float _upSeconds = 0;

    private bool _isRun;

    private void Awake () {
        _stopSecondsRect = stopSecondsImage.GetComponent<RectTransform> ();
        _sizeYMax = _stopSecondsRect.sizeDelta.y;
        // Disabled until Play, so LateUpdate does not run. Start is therefore also deferred, so
        // the settings-popup events are hooked on the first Play.
        this.enabled = false;
    }

    public void Deactivate () {
        Destroy (gameObject);
    }


    private void Start() {
        SettingPopupEvents();
        alertText.SetActive(false);
    }

    private void LateUpdate () {
        // Once the count reaches zero, the component clamps the count to 0, hides the alert and
        // disables itself. Pausing only freezes the count and the display.
        if (_seconds > 0) {
            if (_isRun) {
                var deltaTime = Time.deltaTime;

                if (_upSeconds > 0) {
                    _seconds += deltaTime;
                    _upSeconds -= deltaTime;
                } else {
                    _seconds -= deltaTime;
                }
                
                var currentMaxSeconds = GetMaxSeconds();

                // The count can never exceed the current maximum; hitting it also cancels any
                // remaining added time.
                if (_seconds > currentMaxSeconds)
                {
                    _seconds = currentMaxSeconds;
                    _upSeconds = 0;
                }
                
                ShowData (true);
            }
        } else {
            _seconds = 0;
            ShowData (false);
            this.enabled = false;
        }
    }

    private void SettingPopupEvents () {
        var settingsPopupHandler = FindObjectOfType<SettingsPopUpHandler>();
        // Without a settings popup handler in the scene, the counter is never paused by it.
        if (settingsPopupHandler) {
            settingsPopupHandler.OnOpenSettingsPopUpEvent += PauseIdleCounter;
            settingsPopupHandler.OnCloseSettingsPopUpEvent += ResumeIdleCounter;
        }
    }

    public void Play (float secondsMax) {
        Play(new FloatProgression(secondsMax));
    }
    
    public void Play (FloatProgression secondsMaxProgressive) {
        _secondsMax = secondsMaxProgressive;
        // The count starts at the progression's initial value, not at its current maximum.
        _seconds = secondsMaxProgressive.initialValue;
        _upSeconds = 0;

        _isRun = true;
        
        ShowData (false);
        this.enabled = true;
    }

    private void ShowData(bool showAlert) {
        var sizeDelta = _stopSecondsRect.sizeDelta;
        // The maximum is at least 3, e.g. a progression value of 2 still divides by 3.
        var amount = _seconds / GetMaxSeconds();

        // The label rounds up, so 4.2 seconds shows as 5 followed by a double quote.
        stopSecondsText.text = $"{(int) Mathf.Ceil(_seconds)}\"";
        sizeDelta.y = _sizeYMax * amount;
        _stopSecondsRect.sizeDelta = sizeDelta;

        if (showAlert) {
            // Below half full the alert appears, above half it disappears, and at exactly 0.5 it
            // keeps its current state.
            if (alertText.activeSelf && amount > 0.5f) {
                alertText.SetActive(false);
            } else if (!alertText.activeSelf && amount < 0.5f) {
                alertText.SetActive (true);
            }
        } else {
            if (alertText.activeSelf) {
                alertText.SetActive(false);
            }
        }
    }

    public void Stop () {
        StopAllCoroutines ();
        // Stop only disables updates. It does not reset the count, and Pause(false) alone does not
        // re-enable the component.
        this.enabled = false;
    }

    public void Pause (bool value) {
        _isRun = !value;
    }

    public float GetSeconds () {
        return _seconds;
    }

    public void AddSeconds (bool isDownKey) {
        if (_upSeconds <= 0) {
            // Only sets new time when none is pending. A key press adds half a second, while other
            // calls add one frame's worth.
            _upSeconds = isDownKey ? 0.5f : Time.deltaTime;
        }
    }

    private float GetMaxSeconds () {
        float currentMax = _secondsMax.GetValue();
        // Lower bound of 3 seconds on the maximum.
        return currentMax > 3 ? currentMax : 3;
    }

    private void PauseIdleCounter () => Pause (true);
    public void ResumeIdleCounter () => Pause (false);
}
