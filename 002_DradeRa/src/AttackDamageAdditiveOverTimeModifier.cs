/*
 * Adds a growing bonus to a fixed base attack damage and writes the sum to the actor each tick. A
 * zero scaling factor stops ticking, though SetParameters still applies the starting sum once.
 */
using UnityEngine;

public class AttackDamageAdditiveOverTimeModifier : Modifier
{
    private int _baseAttackDamage;
    private IntLogaritmic _extraAttackDamageProgression;

    protected override void CheckScaling()
    {
        if (_extraAttackDamageProgression.scalingFactor == 0f)
        {
            _isActive = false;
        }
    }

    protected override void Apply()
    {
        // Base 60 plus a progression of 15 sets 60 + 15 = 75; the base never changes, so bonuses
        // do not stack across ticks.
        _controller.SetBaseAttackDamage(_baseAttackDamage + _extraAttackDamageProgression.GetValue());
    }

    public void SetParameters(int baseAttackDamage, IntLogaritmic extraAttackDamageProgression, float updateFrequency = 5)
    {
        _baseAttackDamage = baseAttackDamage;
        _extraAttackDamageProgression = extraAttackDamageProgression;
        _updateFrequency = updateFrequency;
        CheckScaling();
        Apply();
    }
}
