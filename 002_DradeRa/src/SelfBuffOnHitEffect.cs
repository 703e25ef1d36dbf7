/*
 * Applies the assigned buff to the owner rather than the target, passing the owner's data Keyname.
 * The category mirrors the buff's, or is None when no buff is assigned.
 */
using UnityEngine;

public class SelfBuffOnHitEffect : BaseEffect
{
    [SerializeField]
    private Buff _buff;

    public override EffectCategory Category
    {
        get
        {
            if (!_buff)
            {
                return EffectCategory.None;
            }
            return _buff.Category;
        }
    }

    public override void ApplyEffect(Actor owner, Actor target)
    {
        owner.BuffManager.ApplyBuff(_buff, owner.ActorDataSo.Keyname);
    }
}
