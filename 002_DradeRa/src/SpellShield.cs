/*
 * Shield buff that strips incoming effects from its owner. Abilities lose all their effects, and
 * attacks lose their CC-category effects. Each stripping call counts as one hit, and reaching
 * hitsToDestroy breaks the shield. An incoming SpellShield effect breaks it at once. A
 * non-negative duration adds a duration bar on apply.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellShield : Buff, IDurationDisplay
{
    /// <summary>
    /// Plain public delegate fields, not events, so other code can assign or invoke them directly.
    /// ShieldTracker subscribes to both.
    /// </summary>
    public Delegates.VoidVoidDelegate OnShieldTakenAHit;
    public Delegates.VoidVoidDelegate OnShieldBroken;
    public event Delegates.VoidVoidDelegate OnStopped;

    /// <summary>
    /// A value of zero or below, including the default -1, means the hit count never breaks the
    /// shield.
    /// </summary>
    [SerializeField] private int hitsToDestroy = -1;
    private int hitsTaken;
    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);
        actor.OnActorReceivedAbility += ClearAbilityEffects;
        actor.OnActorReceivedAttack += ClearAttackCrowdControl;

        if (buffDuration >= 0)
        {
            var ta = gameObject.AddComponent<DurationBarApplied>();
            ta.DisplayDuration(this);
        }
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);
        actor.OnActorReceivedAbility -= ClearAbilityEffects;
        actor.OnActorReceivedAttack -= ClearAttackCrowdControl;
    }

    public Actor GetTargetActor()
    {
        return owner;
    }

    public void SetHitsToDestroy(int hits)
    {
        hitsToDestroy = hits;
    }

    private void ClearAbilityEffects(List<IEffect> effects)
    {
        ClearEffects(effects, _ => true);
    }

    private void ClearAttackCrowdControl(List<IEffect> effects)
    {
        ClearEffects(effects, effect => effect.Category == EffectCategory.CC);
    }

    private void ClearEffects(List<IEffect> effects, System.Predicate<IEffect> shouldClear)
    {
        if (effects == null) return;

        List<IEffect> toRemove = new List<IEffect>();
        foreach (IEffect effect in effects)
        {
            //Shield can't cancel another shield.
            if (effect is SpellShield)
            {
                // Returns immediately, so effects before it in the list are not removed and no hit
                // is counted.
                OnShieldBroken?.Invoke();
                owner.BuffManager.RemoveBuff(BuffKey);
                return;
            }

            if (shouldClear(effect))
                toRemove.Add(effect);
        }

        if (toRemove.Count > 0)
        {
            // One hit per call, however many effects were stripped; an ability carrying three
            // effects counts as a single hit.
            hitsTaken++;
            OnShieldTakenAHit?.Invoke();
        }

        // Removal happens after the loop because a List cannot change while foreach enumerates it.
        foreach (IEffect effect in toRemove)
            effects.Remove(effect);

        if (hitsToDestroy <= 0)
            return;

        // Example: with hitsToDestroy at 2, the second call that strips anything reaches this
        // branch.
        if (hitsTaken >= hitsToDestroy)
        {
            OnShieldBroken?.Invoke();
            hitsTaken = 0;
            owner.BuffManager.RemoveBuff(BuffKey);
            OnStopped?.Invoke();
            Destroy(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnShieldBroken?.Invoke();
        owner.BuffManager.RemoveBuff(BuffKey);
    }
    public FloatLogaritmic GetDuration()
    {
        return (FloatLogaritmic)buffDuration;
        
    }
}
