/*
 * Raises a fixed base attack speed by a percentage progression each tick. A zero scaling factor
 * disables the whole component, so Unity stops calling Update, yet SetParameters still applies the
 * starting value once.
 */
using UnityEngine;

public class AttackSpeedAdditiveOverTimeModifier : Modifier
{
    private float _baseAttackSpeed;
    private FloatLogaritmic _attackSpeedProgressionPercentage;
    
    protected override void CheckScaling()
    {
        if (_attackSpeedProgressionPercentage.scalingFactor == 0f)
        {
            enabled = false;
        }
    }

    protected override void Apply()
    {
        // Base 0.8 with a progression of 25 gives 0.8 + 0.8 * 25 / 100 = 1.0.
        _controller.SetBaseAttackSpeed(_baseAttackSpeed + _baseAttackSpeed * _attackSpeedProgressionPercentage.GetValue() / 100f);
    }

    public void SetParameters(float initialBaseAttackSpeed, FloatLogaritmic attackSpeedProgression, float updateFrequency = 5)
    {
        _baseAttackSpeed = initialBaseAttackSpeed;
        _attackSpeedProgressionPercentage = attackSpeedProgression;
        _updateFrequency = updateFrequency;
        CheckScaling();
        Apply();
    }
}
