/*
 * Mark on an actor that reacts when that actor takes damage from the buff's source actor, or from
 * a champion on the source actor's team. Each such hit applies a configured movement speed buff to
 * the source actor.
 */
using UnityEngine;

public class LucianWMark : Buff
{
    [SerializeField] private Buff _movementSpeedBuffPrefab;

    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);

        actor.OnActorTookDamage += GrantMovementSpeed;
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);

        actor.OnActorTookDamage -= GrantMovementSpeed;
    }

    private void GrantMovementSpeed(Actor attacker)
    {
        var actor = SourceActor;

        // A missing source, attacker or prefab turns the hit into a no-op. Unity's object bool
        // check also treats destroyed objects as missing.
        if (!actor || !attacker || !_movementSpeedBuffPrefab) return;
        
        if (IsLucianOrAlliedChampion(attacker, actor))
            actor.BuffManager.ApplyBuff(_movementSpeedBuffPrefab, actor);
    }

    private static bool IsLucianOrAlliedChampion(Actor attacker, Actor lucian)
    {
        return attacker == lucian || attacker is ChampionController && attacker.Team == lucian.Team;
    }
}
