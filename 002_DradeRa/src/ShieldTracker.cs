/*
 * Tracker that keeps the base OnBuffAdded relay and also watches each SpellShield added to a
 * tracked actor. It re-raises that shield's hit and break notifications along with the shield's
 * owner.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShieldTracker : BuffTracker
{
    public event Delegates.VoidActorDelegate OnShieldBroken;
    public event Delegates.VoidActorDelegate OnShieldTookHit;
    private List<SpellShield> shields = new();

    protected override void BuffAdded(Buff buff)
    {
        base.BuffAdded(buff);
        if (buff is SpellShield spellShield)
        {
            // shieldBroken is declared before it is assigned so that its lambda can pass itself to
            // ShieldBroken. ShieldBroken then unsubscribes both handlers once the shield breaks.
            Delegates.VoidVoidDelegate shieldBroken = null;
            Delegates.VoidVoidDelegate shieldTakenHit = () => ShieldTakenHit(spellShield);
            shieldBroken = () => ShieldBroken(spellShield, shieldBroken, shieldTakenHit);
            spellShield.OnShieldBroken += shieldBroken;
            spellShield.OnShieldTakenAHit += shieldTakenHit;
            shields.Add(spellShield);
        }
    }

    private void ShieldBroken(SpellShield shield, Delegates.VoidVoidDelegate shieldBroken, Delegates.VoidVoidDelegate shieldTakenHit)
    {
        OnShieldBroken?.Invoke(shield.Owner);
        shield.OnShieldBroken -= shieldBroken;
        shield.OnShieldTakenAHit -= shieldTakenHit;
    }

    private void ShieldTakenHit(SpellShield shield)
    {
        OnShieldTookHit?.Invoke(shield.Owner);
    }
}
