/*
 * A Toggle that can change its state without raising onValueChanged while still notifying
 * OnVisualUpdate listeners, and that shows or hides a child AlertIcon.
 */
using System;
using UnityEngine.UI;

public class MenuItemToggle : Toggle
{
    private AlertIcon _tutorialAlertIcon;
    private bool _isOver;

    protected override void Awake()
    {
        base.Awake();
        _tutorialAlertIcon = GetComponentInChildren<AlertIcon>();
    }
    
    public event Action<bool> OnVisualUpdate;
    
    public void SetIsOnSilent(bool value)
    {
        SetIsOnWithoutNotify(value);
        OnVisualUpdate?.Invoke(value);
    }

    public void SetAlertIconState(bool activeState)
    {
        // Does nothing when Awake found no AlertIcon child.
        if (_tutorialAlertIcon)
            _tutorialAlertIcon.SetActiveState(activeState);
    }
}
