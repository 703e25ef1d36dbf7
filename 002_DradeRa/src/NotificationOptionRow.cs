/*
 * One labelled switch in the notification settings list. It forwards the user's changes to a
 * callback, and its owner can set, revert or dim it without that callback firing.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationOptionRow : MonoBehaviour
{
    private const float DIMMED_ALPHA = 0.5f;

    [SerializeField] private LocalizedTMP _label;
    [SerializeField] private Toggle _toggle;

    private Action<bool> _onChanged;

    public void Initialize(string titleKey, bool isOn, Action<bool> onChanged)
    {
        _onChanged = onChanged;

        if (_label != null)
        {
            _label.SetKey(titleKey);
        }

        if (_toggle == null)
        {
            return;
        }

        // A fresh event drops any listeners carried over from the template or an earlier
        // Initialize, and the initial value is set before the listener is added, so it is not
        // reported back.
        _toggle.onValueChanged = new Toggle.ToggleEvent();
        _toggle.SetIsOnWithoutNotify(isOn);
        _toggle.onValueChanged.AddListener(OnToggleChanged);
    }

    public void SetState(bool isOn)
    {
        if (_toggle != null)
        {
            _toggle.SetIsOnWithoutNotify(isOn);
        }
    }

    public void SetDimmed(bool dimmed)
    {
        if (_label != null)
        {
            TextMeshProUGUI text = _label.GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                text.alpha = dimmed ? DIMMED_ALPHA : 1f;
            }
        }
    }

    public void RevertTo(bool isOn)
    {
        if (_toggle != null)
        {
            _toggle.SetIsOnWithoutNotify(isOn);
        }
    }

    private void OnToggleChanged(bool isOn)
    {
        _onChanged?.Invoke(isOn);
    }
}
