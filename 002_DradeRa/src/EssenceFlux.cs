/*
 * Mark that reacts only to hits from the actor whose Keyname matches the buff's source. On such a
 * hit it removes itself, then applies every IEffect component on its GameObject, from that
 * attacker to the owner.
 */
using UnityEngine;

public class EssenceFlux : Buff
{
    private BuffManager _buffManager;
    private ChampionController _controller;

    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;
    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);

        actor.OnActorTookDamage += Explosion;
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);

        actor.OnActorTookDamage -= Explosion;
    }

    private void Explosion(Actor attacker)
    {
        // Only explode from the source's hits.
        if (attacker.ActorDataSo.Keyname != _source)
            return;

        // RemoveBuff runs OnRemove, which unsubscribes Explosion, so the effects are triggered
        // only once.
        owner.BuffManager.RemoveBuff(BuffKey);

        foreach (var effect in GetComponents<IEffect>())
            effect.ApplyEffect(attacker, owner);
    }
}
