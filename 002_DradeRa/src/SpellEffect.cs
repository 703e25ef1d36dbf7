/*
 * An effect with category None whose ApplyEffect leaves both actors unchanged.
 */
using UnityEngine;

public class SpellEffect : BaseEffect
{
    public override EffectCategory Category => EffectCategory.None;

    public override void ApplyEffect(Actor owner, Actor target)
    {
    }
}
