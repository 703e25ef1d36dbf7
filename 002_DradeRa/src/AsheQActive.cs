/*
 * Buff that raises its owner's attack speed by a configurable fraction while it is active.
 * Applying registers an AdditivePercent modifier keyed on this buff instance, and removing drops
 * every modifier registered under that same key.
 */
using System;
using UnityEngine;

public class AsheQActive : Buff
{
    private const float DEFAULT_BONUS_ATTACK_SPEED = 0.2f;

    [Header("Ranger's Focus")]
    [Tooltip("Fraction of attack speed added on top of the base one for the whole duration of the buff.")]
    [Range(0f, 3f)]
    [SerializeField] private float _bonusAttackSpeedPercentage = DEFAULT_BONUS_ATTACK_SPEED;

    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);
        actor.Stats.SetModifier(this, ActorStat.AttackSpeed, StatOperation.AdditivePercent, _bonusAttackSpeedPercentage);
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);
        actor.Stats.RemoveModifiersFrom(this);
    }
}
