/*
 * Counts optimized and non-optimized attacks by subscribing to an AttackDeviation's events from
 * the moment of construction. It writes and reads those two totals as a nested dictionary under a
 * single key for FS serialization.
 */
using System.Collections.Generic;


public class AttackDeviationCounter : IFSSerializable
{
    /// <summary>
    /// Public counters, incremented by the event handlers and overwritten by Deserialize.
    /// </summary>
    public int TotalAttacksOptimizedInRange;
    public int TotalAttacksNotOptimizedInRange;

    private readonly AttackDeviation _attackDeviation;

    private const string DATABASE_DICTIONARY_NAME = "Auto Attack Deviation";
    
    public AttackDeviationCounter(AttackDeviation attackDeviation)
    {
        _attackDeviation = attackDeviation;
        // Subscribing in the constructor means counting starts immediately.
        // StopAutoAttackDeviationCounting removes the same two handlers.
        BeginAutoAttackDeviationCounting();
    }
    
    private void BeginAutoAttackDeviationCounting()
    {
        _attackDeviation.OnAttackNotOptimized += OnAttackNotOptimized;
        _attackDeviation.OnAttackOptimized += OnAttackOptimized;
    }

    private void OnAttackOptimized()
    {
        TotalAttacksOptimizedInRange++;
    }

    private void OnAttackNotOptimized()
    {
        TotalAttacksNotOptimizedInRange++;
    }
    
    private void StopAutoAttackDeviationCounting()
    {
        _attackDeviation.OnAttackNotOptimized -= OnAttackNotOptimized;
        _attackDeviation.OnAttackOptimized -= OnAttackOptimized;
    }

    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList,
                             ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
    }
    
    #region FSSerializer
    public void Serialize(Dictionary<string, object> fs)
    {
        var optimizationBlock = new Dictionary<string, object>();
        optimizationBlock.Add("TotalAutoAttacksOptimizedInRange", TotalAttacksOptimizedInRange);
        optimizationBlock.Add("TotalAutoAttacksNotOptimizedInRange", TotalAttacksNotOptimizedInRange);

        // Dictionary.Add throws if fs already holds this key, so Serialize expects a dictionary
        // without an earlier block under this name.
        fs.Add(DATABASE_DICTIONARY_NAME, optimizationBlock);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> optimizationDictionary = FSConverter.ToDictionary(DATABASE_DICTIONARY_NAME, fs,
            true);
        
        // These keys must match the ones written by Serialize, so the two methods have to change
        // together.
        TotalAttacksOptimizedInRange =
            FSConverter.ToInt("TotalAutoAttacksOptimizedInRange", optimizationDictionary, 0, true);
        TotalAttacksNotOptimizedInRange =
            FSConverter.ToInt("TotalAutoAttacksNotOptimizedInRange", optimizationDictionary, 0, true);
    }
    #endregion
}
