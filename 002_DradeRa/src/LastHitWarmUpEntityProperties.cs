/*
 * Holds minimum decay, maximum decay and threshold settings. For each entity passed in, it reads
 * their current values and initializes that entity's LastHitWarmUpTarget with them.
 */
using UnityEngine;

public class LastHitWarmUpEntityProperties : IEntityProperties
{
    private FloatLogaritmic _minDecay;
    private FloatLogaritmic _maxDecay;
    private FloatLogaritmic _threshold;

    public LastHitWarmUpEntityProperties(FloatLogaritmic minDecay, FloatLogaritmic maxDecay, FloatLogaritmic threshold)
    {
        _minDecay = minDecay;
        _maxDecay = maxDecay;
        _threshold = threshold;
    }

    public void SetEntityProperties(GameObject entity)
    {
        LastHitWarmUpTarget target = entity.GetComponent<LastHitWarmUpTarget>();
        target.Initialize(_minDecay.GetValue(), _maxDecay.GetValue(), _threshold.GetValue());
    }
}
