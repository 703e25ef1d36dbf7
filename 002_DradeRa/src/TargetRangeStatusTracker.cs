/// <summary>
/// Compares the target's converted distance from the display's owner with the display's converted
/// range each time RangeDisplay updates it. It raises OnTargetChangedInRangeState only on a change,
/// passing true when the distance exceeds the range. The flag starts false, so no event fires until
/// that first happens.
/// </summary>
public class TargetRangeStatusTracker
{
    public Delegates.VoidBoolDelegate OnTargetChangedInRangeState;
    
    private bool _inRange;

    private Actor       _target;
    private RangeDisplay _rangeDisplay;

    public TargetRangeStatusTracker(RangeDisplay rangeDisplay, Actor target)
    {
        _rangeDisplay = rangeDisplay;
        _target = target;
    }

    public virtual void UpdateState()
    {
        float distance = _rangeDisplay.GetDistanceToTarget(_rangeDisplay.Owner, _target);
        int rangeInLolUnit = EasingUtil.EspaceUniToLol(_rangeDisplay.GetRange());
        bool updatedInRangeState = distance > rangeInLolUnit;
        if (_inRange != updatedInRangeState)
        {
            _inRange = updatedInRangeState;
            OnTargetChangedInRangeState?.Invoke(_inRange);
        }
    }
}
