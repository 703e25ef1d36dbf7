/*
 * Writes a float progression straight to the actor's base attack speed every tick and never
 * deactivates on a flat progression; SetParameters applies right away only while active with an
 * actor present.
 */
using UnityEngine;

public class AttackSpeedOverTimeModifier : Modifier
{
    /// <summary>
    /// Initialized here so the field is not null before SetParameters runs.
    /// </summary>
    private FloatLogaritmic _attackSpeedProgression = new FloatLogaritmic();
    
    protected override void CheckScaling()
    {
        // Don't disable when scaling is 0
    }

    protected override void Apply()
    {
        _controller.SetBaseAttackSpeed(_attackSpeedProgression.GetValue());
    }

    public void SetParameters(FloatLogaritmic attackSpeedProgression, float updateFrequency = 5)
    {
        
        _updateFrequency = updateFrequency;
        _attackSpeedProgression = attackSpeedProgression;
        CheckScaling();
        if (_isActive && _controller != null)
        {
            Apply();
        }
    }
}
