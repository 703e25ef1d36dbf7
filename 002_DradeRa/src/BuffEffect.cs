/*
 * Applies the buff assigned in the Inspector to the target through its BuffManager, with the owner
 * passed as the source.
 */
using UnityEngine;

public class BuffEffect : BaseEffect
{
    [SerializeField]
    private Buff _buff;
    public Buff Buff => _buff;

    public override EffectCategory Category
    {
        get
        {
            // Unity's null check: a buff that is unassigned or destroyed reports None instead of
            // throwing.
            if (!_buff)
            {
                return EffectCategory.None;
            }
            return _buff.Category;
        }
    }

    public override void ApplyEffect(Actor owner, Actor target)
    {
        target.BuffManager.ApplyBuff(_buff, owner);
    }
}
