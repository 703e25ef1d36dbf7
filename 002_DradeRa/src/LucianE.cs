using UnityEngine;

// Lucian E "Relentless Pursuit": a dash. Every Lightslinger shot hit published through
// LucianPassive refunds this ability's cooldown: 2 seconds on an enemy champion,
// 1 second on any other target.
public class LucianE : AbilityDash
{
    // CooldownHandler.ReduceCooldown counts in seconds.
    private const float REFUND_PER_SHOT = 1f;
    /// <summary>
    /// Shots on champions refund double: 2 seconds against 1.
    /// </summary>
    private const float REFUND_PER_SHOT_ON_CHAMPION = 2f;

    private LucianPassive _passive;

    protected override void Start()
    {
        base.Start();

        // The refund relies on the owner's passive being a LucianPassive; any other passive leaves
        // the refund unwired.
        _passive = Owner.Passive as LucianPassive;
        if (_passive)
        {
            _passive.OnLightslingerShotHit += RefundCooldown;
        }
        else
        {
            Debug.LogError(">>>LucianE: the owner has no LucianPassive, the cooldown will never be refunded.");
        }
    }

    private void OnDestroy()
    {
        if (_passive)
        {
            _passive.OnLightslingerShotHit -= RefundCooldown;
        }
    }

    public override void Execute(CastData castData)
    {
        base.Execute(castData);

        // Cuts any attack in progress, resets the attack, and blocks attacking for the
        // whole dash.
        Owner.AttackHandler.InterruptAttack();
        Owner.ResetAttack();
        // Every exit path, finishing or interrupted, removes this lock so attacking is not left
        // blocked.
        Owner.StatesLockout.AddLockedState(ActorStates.Attacking);
    }

    // StatesLockout tracks the states with a counter; removing what was never added is harmless.
    public override void DashFinished()
    {
        Owner.StatesLockout.RemoveLockedState(ActorStates.Attacking);
    }

    public override void CasteableInterrupt()
    {
        Owner.StatesLockout.RemoveLockedState(ActorStates.Attacking);
    }

    // Champions refund more than any other target.
    private void RefundCooldown(Actor target)
    {
        // Only ChampionController targets get the larger refund.
        CooldownHandler.ReduceCooldown(target is ChampionController
            ? REFUND_PER_SHOT_ON_CHAMPION : REFUND_PER_SHOT);
    }
}
