/*
 * Holds the per-attack timing summary reported by the attack handlers, with ratios derived from
 * wind-up, duration and the time the attack ended. It also contains a results wrapper around the
 * deviation counter.
 */
using System.Collections.Generic;

public struct AttackOptimizationData
{
    public AttackOptimizationResult Result { get; }
    public float AttackDuration { get; }
    public float AttackWindUpTime { get; }
    public float CancellationTime { get; }
    public float OptimizationPercentage { get; }
    public float InterruptionPercentage { get; }
    public float DeviationSeconds { get; }
    public float TimeLost{ get; }

    public AttackOptimizationData(AttackOptimizationResult result, float attackDuration, float attackWindUpTime, float cancellationTime, float timeSinceLastAttack)
    {
        Result = result;
        AttackDuration = attackDuration;
        AttackWindUpTime = attackWindUpTime;
        CancellationTime = cancellationTime;
        // Share of the post-wind-up window that went unused. Example: duration 1, wind-up 0.4,
        // ended at 0.7 gives 1 - 0.3 / 0.6 = 0.5.
        OptimizationPercentage = 1 - (cancellationTime - attackWindUpTime) / (attackDuration - attackWindUpTime);
        InterruptionPercentage = cancellationTime / attackDuration;
        // Positive when the attack ended after the wind-up, negative when it ended before.
        DeviationSeconds = cancellationTime - attackWindUpTime;
        TimeLost = timeSinceLastAttack;
    }

    public enum AttackOptimizationResult
    {
        Cancelled,
        Optimized
    }
}

public class AttackDeviationResults
{
    private AttackDeviationCounter _counter;
    
    public AttackDeviationResults(AttackDeviationCounter counter)
    {
        _counter = counter;
    }

    public List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> ToList()
    {
        return new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
    }
}
