/*
 * Accumulates auto-attack statistics from an AttackHandler's events and turns them into result
 * rows and a saved dictionary. The constructor subscribes at once; interrupted and finished
 * attacks both feed UpdateDeviationData, which sorts them into cancelled or optimized counts,
 * while each executed attack adds the handler's time since the last attack. Averages and ratios
 * are derived on read from the public totals, and StopAttackCounting detaches the same three
 * handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttackStatisticsCounter : IFSSerializable
{
    /// <summary>
    /// Public and also written by Deserialize; every derived property below reads these fields, so
    /// changing one changes each ratio built on it.
    /// </summary>
    public int TotalAttacksCancelled;
    public int TotalAttacksOptimized;
    public float TotalDeviation;
    public float TotalInterruptionPercentage;
    public float TotalOptimizationPercentage;
    private readonly AttackHandler _attackHandler;
    public float TotalTimeLost;
    private const string DATABASE_DICTIONARY_NAME = "Auto Attack Statistics";

    /// <summary>
    /// Deviation summed over every reported attack, divided by cancelled plus optimized; 0 when
    /// both are 0, so there is no division by zero.
    /// </summary>
    public float AverageDeviation
    {
        get
        {
            if (TotalAttacks == 0)
            {
                return 0f;
            }
            return TotalDeviation / (float)TotalAttacks;
        }
    }

    public float AverageInterruptionPercentage
    {
        get
        {
            if (TotalAttacks == 0)
            {
                return 0f;
            }
            return TotalInterruptionPercentage / (float)TotalAttacks;
        }
    }

    /// <summary>
    /// Divides by optimized attacks only, since only those add to TotalOptimizationPercentage:
    /// three optimized at 0.5, 0.7 and 0.9 sum to 2.1 and average 0.7.
    /// </summary>
    public float AverageOptimizationPercentage
    {
        get
        {
            if (TotalAttacksOptimized == 0)
            {
                return 0f;
            }
            return TotalOptimizationPercentage / (float)TotalAttacksOptimized;
        }
    }

    /// <summary>
    /// A ratio from 0 to 1, not a value out of 100: 1 cancelled and 3 optimized give 0.25.
    /// </summary>
    public float AttacksCancelledPercentage
    {
        get
        {
            if (TotalAttacks == 0)
            {
                return 0f;
            }
            return (float)TotalAttacksCancelled / (float)TotalAttacks;
        }
    }

    public float AttacksOptimizedPercentage
    {
        get
        {
            if (TotalAttacks == 0)
            {
                return 0f;
            }
            return (float)TotalAttacksOptimized / (float)TotalAttacks;
        }
    }

    /// <summary>
    /// Derived rather than stored, so it cannot drift from the two counts it adds up.
    /// </summary>
    public int TotalAttacks => TotalAttacksCancelled + TotalAttacksOptimized;

    public AttackStatisticsCounter(AttackHandler attackHandler)
    {
        _attackHandler = attackHandler;
        BeginAttackCounting();
    }

    private void BeginAttackCounting()
    {
        _attackHandler.OnExecutedAttack += UpdateTimeLostData;
        _attackHandler.OnAttackInterruptedData += UpdateDeviationData;
        _attackHandler.OnAttackFinishedData += UpdateDeviationData;
    }

    /// <summary>
    /// Must be called before the counter is dropped, or the handler keeps invoking it; it removes
    /// exactly the three handlers added in BeginAttackCounting.
    /// </summary>
    public void StopAttackCounting()
    {
        _attackHandler.OnExecutedAttack -= UpdateTimeLostData;
        _attackHandler.OnAttackInterruptedData -= UpdateDeviationData;
        _attackHandler.OnAttackFinishedData -= UpdateDeviationData;
    }

    private void UpdateDeviationData(AttackOptimizationData attackOptimizationData)
    {
        TotalDeviation += attackOptimizationData.DeviationSeconds;
        TotalInterruptionPercentage += attackOptimizationData.InterruptionPercentage;
        // A result other than these two has already added to the deviation and interruption sums
        // but adds to neither count.
        switch (attackOptimizationData.Result)
        {
            case AttackOptimizationData.AttackOptimizationResult.Cancelled:
                UpdateCancelledAttackData(attackOptimizationData);
                break;
            case AttackOptimizationData.AttackOptimizationResult.Optimized:
                UpdateAttackOptimizationData(attackOptimizationData);
                break;
        }
    }

    /// <summary>
    /// Adds the handler's TimeSinceLastAttack as read at the moment the executed-attack event
    /// fires.
    /// </summary>
    private void UpdateTimeLostData()
    {
        TotalTimeLost += _attackHandler.TimeSinceLastAttack;
    }

    private void UpdateCancelledAttackData(AttackOptimizationData attackOptimizationData)
    {
        TotalAttacksCancelled++;
    }

    private void UpdateAttackOptimizationData(AttackOptimizationData attackOptimizationData)
    {
        TotalAttacksOptimized++;
        TotalOptimizationPercentage += attackOptimizationData.OptimizationPercentage;
    }

    /// <summary>
    /// Appends to the given lists rather than replacing them: three rows, then one spider entry.
    /// With a 0.7 average optimization the second row reads 70%, and a 0.1234 s average deviation
    /// reads 0.12s.
    /// </summary>
    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList, ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> item = default(ResultStatisticData<SpriteListSO.ResultsSpritesEnum>);
        ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum> item2 = default(ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>);
        item = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.AUTOATTACK",
            result = EasingUtil.CombineStats(TotalAttacksOptimized, TotalAttacks),
            iconId = SpriteListSO.ResultsSpritesEnum.Attack
        };
        statisticsList.Add(item);
        item = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.AUTO_ATTACK.AVG_OPTIMIZATION",
            result = $"{AverageOptimizationPercentage * 100f:0}%",
            iconId = SpriteListSO.ResultsSpritesEnum.Percentage
        };
        statisticsList.Add(item);
        item = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.AUTO_ATTACK.AVG_DEVIATION",
            result = $"{AverageDeviation:0.00}s",
            iconId = SpriteListSO.ResultsSpritesEnum.Precision
        };
        statisticsList.Add(item);
        item2 = new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            iconId = SpriteListSO.ResultsSpritesEnum.Attack,
            percentage = EasingUtil.GetPercentage(TotalAttacksOptimized, TotalAttacks)
        };
        statisticsSpiderList.Add(item2);
    }

    /// <summary>
    /// Writes the five totals and the derived values under one key; Dictionary.Add throws if fs
    /// already holds that key, so this runs once per dictionary.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> value = new Dictionary<string, object>
        {
            { "totalAutoAttacksCancelled", TotalAttacksCancelled },
            { "totalAutoAttacksOptimized", TotalAttacksOptimized },
            { "totalDeviation", TotalDeviation },
            { "totalInterruptionPercentage", TotalInterruptionPercentage },
            { "totalOptimizationPercentage", TotalOptimizationPercentage },
            { "averageDeviation", AverageDeviation },
            { "averageInterruptionPercentage", AverageInterruptionPercentage },
            { "averageOptimizationPercentage", AverageOptimizationPercentage },
            { "autoAttacksCancelledPercentage", AttacksCancelledPercentage },
            { "autoAttacksOptimizedPercentage", AttacksOptimizedPercentage },
            { "totalAutoAttacks", TotalAttacks }
        };
        fs.Add(DATABASE_DICTIONARY_NAME, value);
    }

    /// <summary>
    /// Restores only the five totals; the averages and ratios that Serialize wrote are recomputed
    /// from them by the properties.
    /// </summary>
    public void Deserialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> dictionary = FSConverter.ToDictionary(DATABASE_DICTIONARY_NAME, fs);
        TotalAttacksCancelled = FSConverter.ToInt("totalAutoAttacksCancelled", dictionary, 0);
        TotalAttacksOptimized = FSConverter.ToInt("totalAutoAttacksOptimized", dictionary, 0);
        TotalDeviation = FSConverter.ToInt("totalDeviation", dictionary, 0);
        TotalInterruptionPercentage = FSConverter.ToInt("totalInterruptionPercentage", dictionary, 0);
        TotalOptimizationPercentage = FSConverter.ToInt("totalOptimizationPercentage", dictionary, 0);
    }
}
