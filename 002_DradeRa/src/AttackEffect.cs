/*
 * A damage-category effect that resolves the hit through the owner's own ApplyAttack against the
 * target.
 */
using UnityEngine;

public class AttackEffect : BaseEffect
{
    public override EffectCategory Category => EffectCategory.Damage;

    public override void ApplyEffect(Actor owner, Actor target)
    {
        owner.ApplyAttack(target);
    }
}
