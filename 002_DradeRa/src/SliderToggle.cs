/*
 * Turns a non-interactive Slider into an on/off switch. The logical state lives in _isOn, and the
 * handle is animated between minValue (off) and maxValue (on) over 0.1 s of unscaled time. Clicks
 * toggle the state only when clickToToggle is set. OnToggleStateChanged fires for
 * ChangeToggleState but not for SetIsOnWithoutNotify.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SliderToggle : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private bool clickToToggle = false;
    public UnityEvent<bool> OnToggleStateChanged;

    private Slider _slider;
    private float _handlerTimeToReach;
    private float _threshold;

    private bool _isOn;

    private void Awake()
    {
        _slider = GetComponent<Slider>();
        // With interaction off, the user cannot drag the handle, so its value changes only through
        // this script.
        _slider.interactable = false;

        // This is the slider's midpoint. For example, a range of 0 to 1 gives 0.5, and 10 to 20
        // gives 15.
        _threshold = (_slider.maxValue - _slider.minValue) / 2 + _slider.minValue;
        _handlerTimeToReach = 0.1f;

        // Brings the handle in line with the initial state without firing the event.
        SetToggleState(_isOn, false);
    }

    /// <summary>
    /// Uses unscaled time so the handle still moves while Time.timeScale is 0. For example, with
    /// 0.1 s and frames of about 0.033 s, t becomes roughly 0.33, 0.67 and 1.0. Lerp clamps any t
    /// above 1.
    /// </summary>
    System.Collections.IEnumerator SetHandlerPosition(float startValue, float targetValue, float maxTime)
    {
        float time = 0;
        while (time < maxTime)
        {
            time += Time.unscaledDeltaTime;
            _slider.SetValueWithoutNotify(Mathf.Lerp(startValue, targetValue, time / maxTime));
            yield return null;
        }
        // A final exact set avoids leftover rounding from the last lerp step.
        _slider.SetValueWithoutNotify(targetValue);
    }

    private void SetToggleState(bool state, bool notify)
    {
        _isOn = state;
        // The event fires before the animation starts, even when the new state equals the old one.
        if (notify)
        {
            OnToggleStateChanged?.Invoke(_isOn);
        }
        if (_slider)
        {
            // Stops any running animation so two coroutines don't fight over the handle.
            StopAllCoroutines();
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(SetHandlerPosition(_slider.value, GetSliderTargetValue(_isOn), _handlerTimeToReach));
            }
            else
            {
                // Coroutines cannot run on an inactive object, so the handle snaps to the target.
                _slider.SetValueWithoutNotify(GetSliderTargetValue(_isOn));
            }
        }
    }

    public void ChangeToggleState()
    {
        SetToggleState(!_isOn, true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (clickToToggle)
        {
            ChangeToggleState();
        }
    }

    private bool SliderIsOn()
    {
        return !EasingUtil.CompareFloats(_slider.value, _slider.minValue, 0.001f);
    }

    private float GetSliderTargetValue(bool isOn)
    {
        if (isOn)
        {
            return _slider.maxValue;
        }
        else
        {
            return _slider.minValue;
        }
    }

    public void SetIsOnWithoutNotify(bool isOn)
    {
        SetToggleState(isOn, false);
    }
}
