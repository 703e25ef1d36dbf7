/*
 * Sets the actor's base movement speed from an integer progression on each Modifier tick.
 * SetParameters applies once immediately and, when the scaling factor is zero, stops further
 * ticks.
 */
using UnityEngine;

public class MoveSpeedOverTimeModifier : Modifier
{
    private IntLogaritmic _moveSpeedProgression;

    protected override void CheckScaling()
    {
        if (_moveSpeedProgression.scalingFactor == 0f)
        {
            _isActive = false;
        }
    }

    protected override void Apply()
    {
        _controller.SetBaseMovementSpeed(_moveSpeedProgression.GetValue());
    }

    public void SetParameters(IntLogaritmic moveSpeedProgression, float updateFrequency = 5)
    {
        _updateFrequency = updateFrequency;
        _moveSpeedProgression = moveSpeedProgression;
        CheckScaling();
        Apply();
    }
}
