/*
 * Stores the kiting microgame results and scores them by how many attacks were optimized and how
 * well, scaled by the share of waves survived. Survival scores by waves survived alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultOffensiveKitingMicrogame : ResultMobaData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsAttacks resultsKiting = new ResultsAttacks();

    public int totalWaves;

    public override void InitializeValues()
    {
        // Only the survived-wave count is reset here.
        resultsGeneral.wavesSurvived = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        // The base data and the kiting attack results are written to the same dictionary.
        resultsKiting.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsKiting.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        var attackStatistics = resultsKiting.attackStatisticsCounter;

        //x% of correct clicks (out of total) + percentage of the level of correctness of your clicks
        float avgCorrectnessPerFocus = attackStatistics.TotalAttacksOptimized > 0 ? attackStatistics.TotalOptimizationPercentage / attackStatistics.TotalAttacksOptimized : 0f;
        // Zero totalWaves makes the next line divide by zero.
        float correctAttackRatio = attackStatistics.TotalAttacks > 0 ? attackStatistics.TotalAttacksOptimized / (float) attackStatistics.TotalAttacks : 0f;
        
        // For example, an optimization total of 8 over 10 optimized attacks gives 0.8, and 10 of
        // 20 attacks optimized gives 0.5, so round(0.8 × 0.5 × 100) = 40. With 3 of 5 waves
        // survived, 40 × 3 = 120 and 120 / 5 = 24. Multiplying before dividing keeps integer
        // precision.
        int attackScore = Mathf.RoundToInt(avgCorrectnessPerFocus * correctAttackRatio * 100) * resultsGeneral.wavesSurvived / totalWaves;

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? resultsGeneral.wavesSurvived : attackScore;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> list = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderList = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();         
        
        // Only the kiting results feed the statistics lists.
        resultsKiting.ToStatistics(ref list, ref spiderList);

        return new StatisticsLists(list, spiderList);
    }
}
