/*
 * Holds the hit and failure counts of the last-hit warm-up and turns them into a score, statistics
 * and serialized fields.
 */
using System.Collections.Generic;

public class ResultLastHitWarmUpData:ResultData
{
    public  ResultsGeneral resultsGeneral = new ResultsGeneral();

    public override void InitializeValues()
    {
       resultsGeneral.hits=0;
       resultsGeneral.failures=0;
    }
    public override void Serialize(Dictionary<string, object> fs)
    {
        // Base fields are written first, then the counters.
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
        int percentageScore = 0;
        // The score is the hit percentage, rounded down by integer division: 7 hits and 3 failures
        // give 70, and 2 hits and 1 failure give 66. With no attempts the division is skipped and
        // the score stays 0. Survival uses trainingTime instead.
        if (resultsGeneral.hits != 0 || resultsGeneral.failures != 0)
            percentageScore = (100 * resultsGeneral.hits) / (resultsGeneral.failures + resultsGeneral.hits);

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : percentageScore;

    }
    
    public override StatisticsLists GetStatisticsList(){
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> updatedStatistics = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> updatedRadial = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        resultsGeneral.ToStatistics(ref updatedStatistics,ref updatedRadial);
        return new StatisticsLists(updatedStatistics,updatedRadial);
    }
}
