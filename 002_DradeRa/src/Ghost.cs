/*
 * Movement speed buff that adds 13% through an AdditivePercent modifier and plays the owner's
 * GhostTrail while it is active.
 */
using UnityEngine;

public class Ghost: Buff
{
    private const float ADDITIONAL_SPEED_PERCENTAGE = 13f;

    private GhostTrail _ghostTrail;

    public override BuffApplicationType ApplicationType => BuffApplicationType.STACKEABLE_INSTANCE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);
        // 13 / 100 gives the fraction 0.13 that the modifier takes.
        actor.Stats.SetModifier(this, ActorStat.MovementSpeed, StatOperation.AdditivePercent, ADDITIONAL_SPEED_PERCENTAGE / 100);
        // The owner must carry a GhostTrail component, which OnRemove stops again.
        _ghostTrail = actor.GetComponent<GhostTrail>();
        _ghostTrail.Play();
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);
        actor.Stats.RemoveModifiersFrom(this);
        _ghostTrail.Stop();
    }
}
