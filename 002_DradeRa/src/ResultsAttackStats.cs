/*
 * Accumulates auto-attack totals, derives averages and shares from them, and turns them into
 * result rows and a spider value. It stores everything in a nested dictionary instead of the
 * reflection-based base format.
 */
using System.Collections.Generic;

public class ResultsAttackStats : ResultsBase
{
    public int attacksOptimized = 0;
    public int attacksCancelled = 0;

    public float totalDeviation = 0f;
    public float totalOptimizationPercentage = 0f;
    public float totalInterruptionPercentage = 0f;

    public int TotalAttacks => attacksOptimized + attacksCancelled;
    /// <summary>
    /// Each ratio returns 0 when its divisor is zero. For example, 3 optimized and 1 cancelled with
    /// totalDeviation 0.8 give an average deviation of 0.2 and a cancelled share of 0.25.
    /// </summary>
    public float AverageDeviation => TotalAttacks == 0 ? 0 : totalDeviation / TotalAttacks;
    public float AverageInterruptionPercentage => TotalAttacks == 0 ? 0 : totalInterruptionPercentage / TotalAttacks;
    /// <summary>
    /// This averages over optimized attacks only, since only those add to
    /// totalOptimizationPercentage.
    /// </summary>
    public float AverageOptimizationPercentage => attacksOptimized== 0 ? 0 : totalOptimizationPercentage / attacksOptimized;
    public float AttacksCancelledPercentage => TotalAttacks == 0 ? 0 : attacksCancelled / (float)TotalAttacks;
    public float AttacksOptimizedPercentage => TotalAttacks == 0 ? 0 : attacksOptimized / (float)TotalAttacks;

    private const string DATABASE_DICTIONARY_NAME = "Auto Attack Statistics";

    public void ToStatistics(ref List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList,
        ref List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsSpiderList)
    {
        var autoAttackStats = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.AUTOATTACK",
            result = EasingUtil.CombineStats(attacksOptimized, TotalAttacks),
            iconId = SpriteListSO.ResultsSpritesEnum.Attack
        };
        statisticsList.Add(autoAttackStats);

        var optimizationPercentageStats = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.AUTO_ATTACK.AVG_OPTIMIZATION",
            result = (AverageOptimizationPercentage * 100).ToString("0") + "%",
            iconId = SpriteListSO.ResultsSpritesEnum.Percentage
        };
        statisticsList.Add(optimizationPercentageStats);

        var deviationStats = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.AUTO_ATTACK.AVG_DEVIATION",
            result = AverageDeviation.ToString("0.00") + "s",
            iconId = SpriteListSO.ResultsSpritesEnum.Precision
        };
        statisticsList.Add(deviationStats);

        var attackSpider = new ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            iconId = SpriteListSO.ResultsSpritesEnum.Attack,
            percentage = EasingUtil.GetPercentage(attacksOptimized, TotalAttacks)
        };
        statisticsSpiderList.Add(attackSpider);
    }

    /// <summary>
    /// The base is not called. All values go into one nested dictionary, with derived values stored
    /// alongside the raw totals.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        var outStats = new Dictionary<string, object>
        {
            { "totalAutoAttacksCancelled", attacksCancelled },
            { "totalAutoAttacksOptimized", attacksOptimized },
            { "totalDeviation", totalDeviation },
            { "totalInterruptionPercentage", totalInterruptionPercentage },

            { "totalOptimizationPercentage", totalOptimizationPercentage },
            { "averageDeviation", AverageDeviation },
            { "averageInterruptionPercentage", AverageInterruptionPercentage },
            { "averageOptimizationPercentage", AverageOptimizationPercentage },
            { "autoAttacksCancelledPercentage",  AttacksCancelledPercentage },
            { "autoAttacksOptimizedPercentage",  AttacksOptimizedPercentage },
            { "totalAutoAttacks",  TotalAttacks },
        };


        fs.Add(DATABASE_DICTIONARY_NAME, outStats);
    }

    /// <summary>
    /// Only the raw totals are read back, and the averages and shares are recomputed from them. A
    /// missing nested dictionary leaves the current values.
    /// </summary>
    public override void Deserialize(Dictionary<string, object> fs)
    {
        var inStats = FSConverter.ToDictionary(DATABASE_DICTIONARY_NAME, fs, false);

        if (inStats == null)
            return;

        attacksCancelled = FSConverter.ToInt("totalAutoAttacksCancelled", inStats, 0, true);
        attacksOptimized = FSConverter.ToInt("totalAutoAttacksOptimized", inStats, 0, true);
        totalDeviation = FSConverter.ToFloat("totalDeviation", inStats, 0f, true);
        totalInterruptionPercentage = FSConverter.ToFloat("totalInterruptionPercentage", inStats, 0f, true);
        totalOptimizationPercentage = FSConverter.ToFloat("totalOptimizationPercentage", inStats, 0f, true);
    }

}
