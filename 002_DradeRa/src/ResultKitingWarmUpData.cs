/*
 * Keeps hit and failure counts for a kiting warm-up and turns them into a score and a hits line.
 * Standard mode scores precision, and survival scores the raw hit count.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultKitingWarmUpData : ResultData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();

    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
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
        float precisionScore = 0f;

        // When both counts are zero the precision stays 0, which avoids a division by zero.
        if (resultsGeneral.hits != 0 || resultsGeneral.failures != 0)
        {
            // Uses integer arithmetic before the float assignment, so 2 hits and 1 failure give
            // 200 / 3 = 66.
            precisionScore = 100 * resultsGeneral.hits / (resultsGeneral.failures + resultsGeneral.hits);
        }
        int wavesScore = resultsGeneral.hits;

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? wavesScore : (int)precisionScore;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> resultStatisticDatas = new();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> resultSpiderStatisticDatas = new();

        var statHits = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.HITS",
            result = EasingUtil.CombineStats(resultsGeneral.hits, resultsGeneral.hits + resultsGeneral.failures),
            iconId = SpriteListSO.ResultsSpritesEnum.Hit
        };
        resultStatisticDatas.Add(statHits);

        return new StatisticsLists(resultStatisticDatas, resultSpiderStatisticDatas);
    }
}
