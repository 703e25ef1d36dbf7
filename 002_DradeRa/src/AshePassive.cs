/*
 * Whenever its owner deals an attack or ability to another actor, this passive puts itself at the
 * front of the effect list. When ApplyEffect runs, it gives the target a buff made from the
 * serialized frost-shot prefab, tagged with the owner's key name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AshePassive : BasePassive, IEffect
{
    [SerializeField] Buff _frostShotBuffPrefab;

    public EffectCategory Category => _frostShotBuffPrefab ? _frostShotBuffPrefab.Category : EffectCategory.None;

    protected override void Subscribe()
    {
        _owner.OnActorDealingAttack += AddFrostShotEffect;
        _owner.OnActorDealingAbility += AddFrostShotEffect;
    }

    protected override void Unsubscribe()
    {
        _owner.OnActorDealingAttack -= AddFrostShotEffect;
        _owner.OnActorDealingAbility -= AddFrostShotEffect;
    }

    public void ApplyEffect(Actor owner, Actor target)
    {
        ApplyFrostShot(target);
    }

    private void AddFrostShotEffect(Actor target, List<IEffect> effects)
    {
        if (target != _owner)
        {
            // Inserting at index 0 places this effect ahead of any already in the list; when the
            // owner targets itself, nothing is added.
            effects.Insert(0, this);
        }
    }

    private void ApplyFrostShot(Actor target)
    {
        // Repeats the self-target check, and also skips a null or destroyed target and an
        // unassigned buff prefab.
        if (!target || target == _owner || !_frostShotBuffPrefab)
        {
            return;
        }
        target.BuffManager.ApplyBuff(_frostShotBuffPrefab, _owner.ActorDataSo.Keyname);
    }
}
