/*
 * Scores are built by summing curved points for each rate and subtracting penalties, then passing
 * the result through ToScore. For example, a rate of 0.5 with weight 40 and exponent 2 gives 10
 * points.
 */
using UnityEngine;

/// <summary>
/// Shared helpers for 0-100 results scores: rates (0-1), curved weighted points and penalties.
/// </summary>
public static class ScoreHelper
{
    public const int MIN_SCORE = 0;
    public const int MAX_SCORE = 100;

    public static float Rate(float successes, float total)
    {
        // Written as a negated test so that a NaN total also gives 0, as do totals of zero or
        // less.
        if (!(total > 0f))
        {
            return 0f;
        }

        return Mathf.Clamp01(successes / total);
    }

    public static float CurvedPoints(float rate, float weight, float curveExponent)
    {
        return weight * Mathf.Pow(Mathf.Clamp01(rate), curveExponent);
    }

    public static float PenaltyPoints(int events, float pointsPerEvent)
    {
        // Negative event counts count as zero.
        return Mathf.Max(0, events) * pointsPerEvent;
    }

    public static int ToScore(float points)
    {
        // Out-of-range totals are pinned to the limits: 104.6 rounds to 105 and becomes 100, and
        // -3 becomes 0.
        return Mathf.Clamp(Mathf.RoundToInt(points), MIN_SCORE, MAX_SCORE);
    }
}
