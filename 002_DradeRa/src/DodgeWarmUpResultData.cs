/*
 * Holds the dodge warm-up counters (hits, failures, average time and best combo) and serializes
 * them alongside the base result fields. It also turns them into a score and builds the statistics
 * lists used for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DodgeWarmUpResultData : ResultData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();

    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
        resultsGeneral.averageTime = 0;
        resultsGeneral.maxCombo = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsGeneral.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        int percentage = 0;

        // With no attempts the score stays 0 instead of dividing by zero; otherwise it is an
        // integer percent, so 7 hits and 3 failures give 700 / 10 = 70.
        if (resultsGeneral.hits + resultsGeneral.failures != 0)
        {
            percentage = (100 * resultsGeneral.hits) / (resultsGeneral.failures + resultsGeneral.hits);
        }

        // Survival modes are scored by trainingTime instead of the percentage.
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : percentage;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticResults = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderResults = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsGeneral.ToStatistics(ref statisticResults, ref spiderResults);

        return new StatisticsLists(statisticResults, spiderResults);
    }
}
