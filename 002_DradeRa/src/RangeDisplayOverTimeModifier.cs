/*
 * Resizes a RangeDisplay from a float progression, by default once per second, through its
 * coroutine-based setter. SetParameters applies the starting range once and, when the scaling
 * factor is zero, leaves it fixed.
 */
using UnityEngine;

public class RangeDisplayOverTimeModifier : Modifier
{
    private RangeDisplay _rangeDisplay;
    private FloatLogaritmic _rangeProgression;
    private BaseAbility _ability;

    protected override void CheckScaling()
    {
        if(_rangeProgression.scalingFactor == 0f)
        {
            _isActive = false;
        }
    }

    protected override void Apply()
    {
        _rangeDisplay.SetRangeWithCoroutine(_rangeProgression.GetValue());
    }

    public void SetParameters(RangeDisplay rangeDisplay, FloatLogaritmic rangeProgression, float updateFrequency = 1f)
    {
        _rangeDisplay = rangeDisplay;
        _updateFrequency = updateFrequency;
        _rangeProgression = rangeProgression;
        CheckScaling();
        Apply();
        
    }
}
