/*
 * Base for attack prefabs: InitializeAttack stores owner and target, snapshots the owner's attack
 * damage, and collects the object's IEffect components plus a newly added AttackEffect.
 * ApplyDamageSource hands that effect list to the target.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class BaseAttack : MonoBehaviour, IDamageSource
{
    protected Actor _owner;
    protected Actor _target;
    protected int _damage;
    protected List<IEffect> _effects = new();
    public List<IEffect> Effects => _effects;




    public virtual void InitializeAttack(Actor owner, Actor target)
    {
        _owner = owner;
        _target = target;
        _damage = owner.GetAttackDamage();
        // Effects are appended, so each InitializeAttack call adds to the list.
        _effects.AddRange(GetComponents<IEffect>());
        _effects.Add(gameObject.AddComponent<AttackEffect>());
    }

    public void ApplyDamageSource(Actor owner, Actor target)
    {
        target.ReceiveAttack(owner, new(Effects));
    }
}
