/*
 * Holds the warmup's hits, failures and average reaction time. It writes and reads them next to
 * the base result data and turns them into a score and statistics lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class OFFENSIVE_KITTINGWarmupResultData : ResultData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    
    public override void InitializeValues()
    {
        resultsGeneral.hits = 0;
        resultsGeneral.failures = 0;
        resultsGeneral.averageTime = 0;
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
        int sq = 0;

        // Skipping the division when both counts are zero gives a score of 0 with no divide by
        // zero.
        if(resultsGeneral.hits != 0 || resultsGeneral.failures != 0){
            // Integer hit percentage: 7 hits and 3 failures give 70, and 2 hits and 1 failure give
            // 66.
            sq = ((100 * resultsGeneral.hits) / (resultsGeneral.failures + resultsGeneral.hits));
        }
        
        var scoreEndless = trainingTime;
        
        // Survival scores by training time instead of by accuracy.
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? scoreEndless : sq;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> list = new(); 
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderList = new();
    
        resultsGeneral.ToStatistics(ref list, ref spiderList);
    
        return new StatisticsLists(list, spiderList);
    }
}
