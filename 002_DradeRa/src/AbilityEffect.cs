/*
 * An effect with category None whose ApplyEffect changes neither owner nor target.
 */
using UnityEngine;

public class AbilityEffect : BaseEffect
{
    public override EffectCategory Category => EffectCategory.None;

    public override void ApplyEffect(Actor owner, Actor target)
    {
    }
}
