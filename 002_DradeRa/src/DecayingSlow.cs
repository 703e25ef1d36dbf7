/*
 * Slow whose strength fades over the buff's duration. On apply, and then about every 0.1 seconds
 * of ticks, the slow is set to the configured fraction scaled by the decay curve. The curve is
 * sampled at elapsed time divided by duration, clamped to the range 0 to 1. Removal sets a flag
 * that stops later ticks and clears this buff's crowd-control entry.
 */
using UnityEngine;

public class DecayingSlow : Buff
{
    private const float DEFAULT_SLOW_PERCENTAGE = 0.4f;
    private const float SLOW_UPDATE_INTERVAL = 0.1f;


    [Header("Slow")]
    [Tooltip("Fraction of movement speed removed at the moment of application.")]
    [Range(0f, 1f)]
    [SerializeField] private float _slowPercentage = DEFAULT_SLOW_PERCENTAGE;

    [Tooltip("Fraction of the slow still in effect over the buff's lifetime: x is normalized elapsed time, y is 1 at full slow and 0 at base speed.")]
    [SerializeField] private AnimationCurve _decay = AnimationCurve.Linear(0f, 1f, 1f, 0f);

    private float _timeSinceLastSlowUpdate;
    private bool _isRemoved;

    public override BuffApplicationType ApplicationType => BuffApplicationType.UNIQUE;

    public override void OnApply(Actor actor, string source)
    {
        base.OnApply(actor, source);

        // With a zero or negative duration the division below has no meaningful result, so the
        // slow is never set.
        if (buffDuration <= 0f)
        {
            Debug.LogError(">>>DecayingSlow: buffDuration must be positive, there is nothing to decay over.");
            return;
        }

        // Both fields are reset on each apply, so a reapplied instance starts a fresh update
        // cycle.
        _timeSinceLastSlowUpdate = 0f;
        _isRemoved = false;

        ApplySlowForElapsedTime();
    }

    public override void OnRemove(Actor actor)
    {
        base.OnRemove(actor);

        _isRemoved = true;
        actor.CC.RemoveFrom(this);
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);

        if (_isRemoved)
            return;

        _timeSinceLastSlowUpdate += deltaTime;

        if (_timeSinceLastSlowUpdate < SLOW_UPDATE_INTERVAL)
            return;

        // The counter is set back to zero rather than reduced by the interval, so updates come at
        // least 0.1 s apart.
        _timeSinceLastSlowUpdate = 0f;
        ApplySlowForElapsedTime();
    }

    private void ApplySlowForElapsedTime()
    {
        float normalizedTime = Mathf.Clamp01(elapsedTime / buffDuration);

        // Example: with the default linear curve and a slow of 0.4, halfway through the duration
        // the slow is 0.4 × 0.5 = 0.2.
        owner.CC.SetCC(this, CCType.Slow, _slowPercentage * Mathf.Clamp01(_decay.Evaluate(normalizedTime)));
    }
}
