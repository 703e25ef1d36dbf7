/*
 * Writes an integer progression's current value to the actor through its base attack speed setter
 * on each Modifier tick; a zero scaling factor stops ticking after the single apply in
 * SetParameters.
 */
using UnityEngine;

public class AttackDamageOverTimeModifier : Modifier
{
    private IntLogaritmic _attackDamageProgression;

    protected override void CheckScaling()
    {
        if (_attackDamageProgression.scalingFactor == 0f)
        {
            _isActive = false;
        }
    }

    protected override void Apply()
    {
        _controller.SetBaseAttackSpeed(_attackDamageProgression.GetValue());
    }

    public void SetParameters(IntLogaritmic attackSpeedProgression, float updateFrequency = 5)
    {
        _attackDamageProgression = attackSpeedProgression;
        _updateFrequency = updateFrequency;
        CheckScaling();
        Apply();
    }
}
