/*
 * Rewrites an ability's cooldown from a float progression on each Modifier update tick.
 * CheckScaling is empty, so a flat progression never stops it, and SetParameters applies once
 * right away only while active and attached to an actor.
 */
using UnityEngine;

public class AbilityCooldownOverTimeModifier : Modifier
{
    private FloatLogaritmic _cooldownProgression;
    private BaseCasteable _ability;
    
    protected override void CheckScaling()
    {
        // no early disable “if scaling==0”
    }

    protected override void Apply()
    {
        _ability.CasteableData.coolDown = _cooldownProgression.GetValue();
    }

    public void SetParameters(BaseCasteable ability, FloatLogaritmic cooldownProgression, float updateFrequency = 5)
    {
        _updateFrequency = updateFrequency;
        _ability = ability;
        _cooldownProgression = cooldownProgression;
        CheckScaling();
        if (_isActive && _controller != null)
        {
            Apply();
        }
    }
}
