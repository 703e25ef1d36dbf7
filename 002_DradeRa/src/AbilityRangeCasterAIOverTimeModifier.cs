/*
 * Sets an AI caster's aim range to a percentage of an ability's cast range, refreshed on each
 * Modifier tick. SetParameters stores its inputs, stops further ticks when the progression's
 * scaling factor is zero, then applies once.
 */
using UnityEngine;

public class AbilityRangeCasterAIOverTimeModifier : Modifier
{
    private CasterAimHandler _casterAimHandler;
    private BaseAbility _ability;
    private IntLogaritmic _abilityRangeProgression;
    
    protected override void CheckScaling()
    {
        if (_abilityRangeProgression.scalingFactor == 0f)
        {
            _isActive = false;
        }
    }

    protected override void Apply()
    {
        // The progression is read as a percentage: a cast range of 600 with a value of 120 gives
        // 600 * 120 * 0.01 = 720.
        _casterAimHandler.SetAbilityRange(_ability.RangeHandler.GetRangeToCast() * _abilityRangeProgression.GetValue() * 0.01f);
    }

    public void SetParameters(CasterAimHandler casterAimHandler, BaseAbility abilityToCast, IntLogaritmic abilityRangeProgression, float updateFrequency = 5)
    {
        _updateFrequency = updateFrequency;
        _abilityRangeProgression = abilityRangeProgression;
        _casterAimHandler = casterAimHandler;
        _ability = abilityToCast;
        CheckScaling();
        Apply();
    }
}
