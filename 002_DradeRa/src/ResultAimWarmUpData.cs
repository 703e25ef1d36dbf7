/*
 * Holds hit, failure and max-combo counts for the aim warm-up result and serializes them along
 * with the base data. It derives the score, accuracy percent normally and training time in
 * survival, and builds the result-screen statistics.
 */
using System.Collections.Generic;

public class ResultAimWarmUpData : ResultData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();

    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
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
        // Integer percentage, truncated; 7 hits and 3 failures give 70. Zero hits leaves it at 0
        // without dividing, which also covers a total of zero.
        var accuracy = 0;

        if (resultsGeneral.hits != 0)
            accuracy = 100 * resultsGeneral.hits / (resultsGeneral.hits + resultsGeneral.failures);

        var isSurvival = EasingUtil.IsSurvival(trainingTitle.trainingKey);
        score = isSurvival ? trainingTime : accuracy;
    }

    public override StatisticsLists GetStatisticsList()
    {
        var statList = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        // The spider list stays empty.
        var spiderStatistics = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var resultData = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.HITS",
            result = EasingUtil.CombineStats(resultsGeneral.hits, resultsGeneral.hits + resultsGeneral.failures),
            iconId = SpriteListSO.ResultsSpritesEnum.Hit
        };
        statList.Add(resultData);
        resultData = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.COMBO",
            result = resultsGeneral.maxCombo.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Combo
        };
        statList.Add(resultData);
        return new StatisticsLists(statList, spiderStatistics);
    }
}
