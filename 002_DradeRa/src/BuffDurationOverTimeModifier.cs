/*
 * Keeps a buff's duration in step with a float progression, updating on each Modifier tick.
 * SetParameters applies once right away and, when the scaling factor is zero, leaves the duration
 * fixed from then on.
 */
using UnityEngine;

public class BuffDurationOverTimeModifier : Modifier
{
    private FloatLogaritmic _buffDurationProgression;
    private Buff _buff;
    
    protected override void Apply()
    {
        _buff.SetDuration(_buffDurationProgression.GetValue());
    }

    protected override void CheckScaling()
    {
        if (_buffDurationProgression.scalingFactor == 0)
        {
            _isActive = false;
        }
    }

    public void SetParameters(FloatLogaritmic floatProgression, Buff buff, float updateFrequency = 5)
    {
        _buffDurationProgression = floatProgression;
        _buff = buff;
        _updateFrequency = updateFrequency;
        CheckScaling();
        Apply();
    }
}
