/*
 * Buff that removes itself the first time its owner lands an attack on an actor from another team.
 * Hits on allies or on a null target leave it in place.
 */
using UnityEngine;

public class ShieldOfDawn : Buff
{
    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);

        actor.OnActorDealtAttack += ConsumeOnEnemyHit;
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);

        actor.OnActorDealtAttack -= ConsumeOnEnemyHit;
    }

    private void ConsumeOnEnemyHit(Actor target)
    {
        if (target && target.Team != owner.Team)
            owner.BuffManager.RemoveBuff(BuffKey);
    }
}
