/*
 * Applies a constant movement slow of the configured fraction for the buff's whole lifetime. The
 * slow is registered under this instance, so OnRemove clears exactly its own crowd-control entry
 * and leaves other slows in place.
 */
using UnityEngine;

public class FlatSlow : Buff
{
    private const float DEFAULT_SLOW_PERCENTAGE = 0.3f;


    [Header("Slow")]
    [Tooltip("Fraction of movement speed removed for the whole duration of the buff.")]
    [Range(0f, 1f)]
    [SerializeField] private float _slowPercentage = DEFAULT_SLOW_PERCENTAGE;

    
    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);
        actor.CC.SetCC(this, CCType.Slow, _slowPercentage);
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);
        actor.CC.RemoveFrom(this);
    }
}
