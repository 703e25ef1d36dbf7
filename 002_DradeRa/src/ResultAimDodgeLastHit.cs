/*
 * Holds the results of the aim, dodge and last-hit training: aim, dodge, last-hit minion data and
 * enemy kill counts. It writes and reads these sections into one dictionary in a fixed order,
 * builds the statistic lists from them, and scores by aim accuracy or, in survival, by time.
 * AimDodgeLastHitManager fills these fields during the run and passes the object on when the
 * training ends.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
public class ResultAimDodgeLastHit : ResultMobaData
{
    public ResultsAim resultsAim = new ResultsAim();
    public ResultsDodge resultsDodge = new ResultsDodge();
    public ResultsLasthit resultsLasthit = new ResultsLasthit();
    public ResultsEnemyEntities ResultsEnemyEntities = new ResultsEnemyEntities();

    public override void InitializeValues()
    {
        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
        // A new list replaces any minion data from an earlier run. The manager overwrites it at
        // the end with the spawner's dead minions.
        resultsLasthit.lastHitMinionDatas = new List<LastHitMinionData>();
        ResultsEnemyEntities.entitiesKilled = 0;
        ResultsEnemyEntities.entitiesFailed = 0;
    }

    /// <summary>
    /// Sections are written after the base data, in the same order Deserialize reads them.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsAim.Serialize(fs);
        resultsDodge.Serialize(fs);
        resultsLasthit.Serialize(fs);
        ResultsEnemyEntities.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsAim.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        resultsLasthit.Deserialize(fs);
        ResultsEnemyEntities.Deserialize(fs);
    }

    /// <summary>
    /// Integer percentage of aim hits, truncated toward zero. For example, 2 hits and 1 miss give
    /// 200 / 3 = 66, and no attempts give 0. Survival trainings use trainingTime instead.
    /// </summary>
    public override void CalculateScore()
    {
        int s = 0;
        if (resultsAim.abilityHits + resultsAim.abilityMisses != 0)
            s = (100 * resultsAim.abilityHits) / (resultsAim.abilityHits + resultsAim.abilityMisses);
        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : s;
    }

    /// <summary>
    /// Each section adds its entries to both lists by ref, and the order of these calls is the
    /// order shown.
    /// </summary>
    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> buttonStatistics =
            new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderStatistics =
            new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsAim.ToStatistics(ref buttonStatistics, ref spiderStatistics);
        resultsDodge.ToStatistics(ref buttonStatistics, ref spiderStatistics);
        resultsLasthit.ToStatistics(ref buttonStatistics, ref spiderStatistics);
        ResultsEnemyEntities.ToStatistics(ref buttonStatistics, ref spiderStatistics);

        return new StatisticsLists(buttonStatistics, spiderStatistics);
    }
}
