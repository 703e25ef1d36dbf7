/*
 * A damage-category effect in which the owner deals a fixed amount to the target through
 * DealDamage. The amount defaults to 100 and can be changed with SetDamage.
 */
using UnityEngine;

public class DamageEffect : BaseEffect
{
    public override EffectCategory Category => EffectCategory.Damage;

    [SerializeField]
    private float _damage = 100f;

    public DamageEffect(float damage)
    {
        _damage = damage;
    }

    public float GetDamage()
    {
        return _damage;
    }

    public void SetDamage(float damage)
    {
        _damage = damage;
    }

    public override void ApplyEffect(Actor owner, Actor target)
    {
        owner.DealDamage(target, _damage);
    }
}
