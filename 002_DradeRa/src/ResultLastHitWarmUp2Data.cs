/*
 * Stores the results of a last-hit warm-up: enemy kills and failures, click hits and misses, and
 * general statistics. InitializeValues clears the counters, the three groups serialize in a fixed
 * order, and GetStatisticsList gathers their entries for display. CalculateScore uses the training
 * time in survival, and otherwise a score out of 100 made of 70 points for kills and 30 points for
 * clicks.
 */
using System.Collections.Generic;

public class ResultLastHitWarmUp2Data : ResultData
{
    public ResultsEnemyEntities ResultsEnemyEntities = new ResultsEnemyEntities();
    public ResultsWarmupClicks resultsWarmupClicks = new ResultsWarmupClicks();
    public ResultsGeneral resultsGeneral = new ResultsGeneral();

    public override void InitializeValues()
    {
        this.ResultsEnemyEntities.entitiesFailed = 0;
        this.ResultsEnemyEntities.entitiesKilled = 0;

        resultsWarmupClicks.clickHits = 0;
        resultsWarmupClicks.clickFailures = 0;

        // Only maxCombo among the general results is cleared here.
        resultsGeneral.maxCombo = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        this.ResultsEnemyEntities.Serialize(fs);
        resultsWarmupClicks.Serialize(fs);
        resultsGeneral.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        this.ResultsEnemyEntities.Deserialize(fs);
        resultsWarmupClicks.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        int percentageValueKill = 0;
        // A group with no attempts scores 0, which also avoids dividing by zero.
        if (this.ResultsEnemyEntities.entitiesKilled+
            this.ResultsEnemyEntities.entitiesFailed != 0)
        {
            // Integer division truncates. For example, 7 kills and 3 failures give 70·7/10 = 49,
            // and 9 hits with 1 miss give 30·9/10 = 27, for a total of 76; 2 kills and 1 failure
            // give 140/3 = 46.
            percentageValueKill = 70 * this.ResultsEnemyEntities.entitiesKilled /
            (this.ResultsEnemyEntities.entitiesKilled +
            this.ResultsEnemyEntities.entitiesFailed);
        }
        int percentageValueClick = 0;
        if (resultsWarmupClicks.clickHits + resultsWarmupClicks.clickFailures != 0)
        {
            percentageValueClick = 30 * resultsWarmupClicks.clickHits /
            (resultsWarmupClicks.clickHits + resultsWarmupClicks.clickFailures);
        }

        int scoreNumber = trainingTime;

        // In survival the score is simply trainingTime, and the percentages are ignored.
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey)?
            scoreNumber :
            percentageValueKill + percentageValueClick;
    }

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statistics =
            new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderStatistics =
            new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        // Each results group appends its entries to the shared lists through ref, in this order.
        this.ResultsEnemyEntities.ToStatistics(ref statistics, ref spiderStatistics);
        resultsWarmupClicks.ToStatistics(ref statistics, ref spiderStatistics);
        resultsGeneral.ToStatistics(ref statistics, ref spiderStatistics);

        return new StatisticsLists(statistics, spiderStatistics);
    }
}
