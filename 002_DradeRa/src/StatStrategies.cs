using System.Collections.Generic;
using UnityEngine;

/// <summary>Owns the quantization, base lookup, and write-back of a single stat.</summary>
internal interface IStatStrategy {
    /// <summary>Current unmodified value on the actor's runtime data.</summary>
    float GetBaseValue(Actor owner);

    /// <summary>Folds modifiers onto a base value, then applies the stat's limits.</summary>
    float Resolve(float baseValue, IReadOnlyList<StatModifier> modifiers);

    /// <summary>Snaps the resolved value to what the gameplay layer actually stores and reads back.</summary>
    float Quantize(float effectiveValue);

    /// <summary>Pushes the quantized value to the actor.</summary>
    void WriteTo(Actor owner, float effectiveValue);
}

/// <summary>
/// Movement speed: flat/additive/multiplicative/reducer math plus soft thresholds that
/// compress values below the lower threshold and above the upper ones.
/// </summary>
internal sealed class MovementSpeedStrategy : IStatStrategy {
    /// <summary>
    /// Piecewise curve: below 220 raw is compressed, 415 to 490 is scaled by 0.8 and above 490 by
    /// 0.5. At the boundaries 415 maps to 415, 490 to 475, and 220 to 220.
    /// </summary>
    private const float UPPER_HARD_THRESHOLD = 490f;
    private const float UPPER_SOFT_THRESHOLD = 415f;
    private const float LOWER_SOFT_THRESHOLD = 220f;

    public float GetBaseValue(Actor owner) {
        return owner.GetBaseSpeed();
    }

    public float Resolve(float baseValue, IReadOnlyList<StatModifier> modifiers) {
        float flat = 0f;
        float additivePercent = 0f;
        float multiplier = 1f;
        float reductionFactor = 1f;

        for (int i = 0; i < modifiers.Count; i++) {
            StatModifier modifier = modifiers[i];

            switch (modifier.Operation) {
                case StatOperation.Flat:
                    flat += modifier.Value;
                    break;
                case StatOperation.AdditivePercent:
                    additivePercent += modifier.Value;
                    break;
                case StatOperation.MultiplicativePercent:
                    multiplier *= 1f + modifier.Value;
                    break;
                case StatOperation.ReducePercent:
                    // Each reduction is clamped to 0 through 1 and multiplied, so two 50%
                    // reductions leave 25%, never below zero.
                    reductionFactor *= 1f - Mathf.Clamp01(modifier.Value);
                    break;
            }
        }

        // Example: base 300, flat 20, additive 0.1 and 0.2, one 1.1 multiplier: 320 * 1.3 * 1.1 =
        // 457.6, which the soft limit turns into 449.08.
        float raw = (baseValue + flat) * (1f + additivePercent) * multiplier * reductionFactor;

        if (raw < LOWER_SOFT_THRESHOLD) {
            // Non-negative raw values map to 110 up to 220; negative raw values drop by only 0.01
            // per unit below 110, so speed stays near 110.
            return raw >= 0f ? 110f + raw * 0.5f : 110f + raw * 0.01f;
        }

        if (raw > UPPER_HARD_THRESHOLD) {
            // Checked before the softer band so values above 490 only get the steeper 0.5 slope.
            return raw * 0.5f + 230f;
        }

        if (raw > UPPER_SOFT_THRESHOLD) {
            return raw * 0.8f + 83f;
        }

        return raw;
    }

    public float Quantize(float effectiveValue) {
        // Speed is published as a whole number.
        return Mathf.RoundToInt(effectiveValue);
    }

    public void WriteTo(Actor owner, float effectiveValue) {
        owner.SetResolvedSpeed(effectiveValue);
    }
}

/// <summary>
/// Attack speed: same modifier math as movement, floored at zero and rounded to
/// three decimals before it is written back.
/// </summary>
internal sealed class AttackSpeedStrategy : IStatStrategy {
    /// <summary>
    /// Three decimal places: 0.6258 publishes as 0.626.
    /// </summary>
    private const float PUBLISH_PRECISION = 1000f;

    public float GetBaseValue(Actor owner) {
        return owner.GetBaseAttackSpeed();
    }

    public float Resolve(float baseValue, IReadOnlyList<StatModifier> modifiers) {
        float flat = 0f;
        float additivePercent = 0f;
        float multiplier = 1f;
        float reductionFactor = 1f;

        for (int i = 0; i < modifiers.Count; i++) {
            StatModifier modifier = modifiers[i];

            switch (modifier.Operation) {
                case StatOperation.Flat:
                    flat += modifier.Value;
                    break;
                case StatOperation.AdditivePercent:
                    additivePercent += modifier.Value;
                    break;
                case StatOperation.MultiplicativePercent:
                    multiplier *= 1f + modifier.Value;
                    break;
                case StatOperation.ReducePercent:
                    reductionFactor *= 1f - Mathf.Clamp01(modifier.Value);
                    break;
            }
        }

        // Same modifier folding as movement speed but with no soft limits, only a floor at zero.
        return Mathf.Max((baseValue + flat) * (1f + additivePercent) * multiplier * reductionFactor, 0f);
    }

    public float Quantize(float effectiveValue) {
        return Mathf.Round(effectiveValue * PUBLISH_PRECISION) / PUBLISH_PRECISION;
    }

    public void WriteTo(Actor owner, float effectiveValue) {
        owner.SetResolvedAttackSpeed(effectiveValue);
    }
}
