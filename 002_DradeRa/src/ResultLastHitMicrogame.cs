/*
 * Holds last-hit results and turns them into a score. Serialization goes to the base data first
 * and then to the last-hit block. CalculateScore totals correct last hits and dead minions over
 * every recorded entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ResultLastHitMicrogame : ResultMobaData
{
    public ResultsLasthit resultsLasthit = new ResultsLasthit();

    public override void InitializeValues()
    {
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsLasthit.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsLasthit.Deserialize(fs);
    }
    public override void CalculateScore()
    {
        int correctlyLastHittedCounter = 0;
        int totalDeadMinionsCounter = 0;

        var data = resultsLasthit.lastHitMinionDatas;
        // A null list leaves both totals at zero.
        if (data != null)
        {
            int dataCount = data.Count;
            for (int i = 0; i < dataCount; ++i)
            {
                LastHitMinionData lastHitData = data[i];

                correctlyLastHittedCounter += lastHitData.correctlyLastHitted;
                totalDeadMinionsCounter += lastHitData.totalDeadMinions;
            }
        }

        var score_percentage = EasingUtil.GetPercentage(correctlyLastHittedCounter, totalDeadMinionsCounter);
        var score_serious = correctlyLastHittedCounter;

        // Survival trainings score the raw count of correct last hits, while other modes score the
        // percentage. For example, entries of 3 of 5 and 2 of 5 give GetPercentage(5, 10).
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? score_serious : score_percentage;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> generalStats = new();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> aimStats = new();

        // ToStatistics fills both lists through the ref parameters.
        resultsLasthit.ToStatistics(ref generalStats, ref aimStats);

        return new StatisticsLists(generalStats, aimStats);
    }
}
