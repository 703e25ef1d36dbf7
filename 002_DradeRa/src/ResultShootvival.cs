/*
 * Holds the results of the Shootvival training in four sections: aim, dodge, enemy champions and
 * enemy entities. The manager's callbacks and the spawners fill these sections during play.
 * InitializeValues zeroes the counters. Serialize and Deserialize pass one dictionary first
 * through the base class and then through each section in the same order. CalculateScore averages
 * three percentages, unless the training is a survival one.
 */
using System.Collections.Generic;

public class ResultShootvival : ResultMobaData
{
    public ResultsAim resultsAim = new();
    public ResultsDodge resultsDodge = new();
    public ResultsEnemyChampions resultsEnemyChampions = new();
    /// <summary>
    /// Unlike its sibling sections, this name is capitalized. It is the object handed to the minion
    /// spawner and updated when minions are killed.
    /// </summary>
    public ResultsEnemyEntities ResultsEnemyEntities = new();

    public override void InitializeValues()
    {
        resultsAim.abilityHits = 0;
        resultsAim.abilityMisses = 0;

        resultsEnemyChampions.enemyRangedChampionsKilled = 0;
        resultsEnemyChampions.enemyRangedChampionsNotKilled = 0;
        resultsEnemyChampions.enemyMeleeChampionsKilled = 0;
        resultsEnemyChampions.enemyMeleeChampionsNotKilled = 0;

        ResultsEnemyEntities.entitiesKilled = 0;
        ResultsEnemyEntities.entitiesFailed = 0;

        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsAim.Serialize(fs);
        resultsDodge.Serialize(fs);
        resultsEnemyChampions.Serialize(fs);
        ResultsEnemyEntities.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsAim.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        resultsEnemyChampions.Deserialize(fs);
        ResultsEnemyEntities.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        float score = 0;

        // Each term is an integer percentage, because integer division truncates. A term is 0 when
        // nothing was recorded, which avoids dividing by zero.
        score += resultsAim.abilityHits + resultsAim.abilityMisses == 0
            ? 0
            : resultsAim.abilityHits * 100
              / (resultsAim.abilityHits + resultsAim.abilityMisses);

        score += ResultsEnemyEntities.entitiesKilled + ResultsEnemyEntities.entitiesFailed == 0
            ? 0
            : ResultsEnemyEntities.entitiesKilled * 100
              / (ResultsEnemyEntities.entitiesKilled + ResultsEnemyEntities.entitiesFailed);

        score += resultsDodge.abilitiesDodged + resultsDodge.abilitiesReceived == 0
            ? 0
            : resultsDodge.abilitiesDodged * 100
              / (resultsDodge.abilitiesDodged + resultsDodge.abilitiesReceived);

        // Enemy champion counts do not enter the score. Example: 3 hits and 1 miss give 75, 1 kill
        // and 1 failure give 50, and 4 dodges with 0 received give 100. (75+50+100)/3 gives 75.
        score /= 3;

        // Survival trainings are scored by the time survived instead of the percentage.
        this.score = EasingUtil.IsSurvival(trainingTitle.trainingKey)
            ? trainingTime
            : (int)score;
    }

    public override StatisticsLists GetStatisticsList()
    {
        var statistics = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        var spyderStatistics = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        resultsAim.ToStatistics(ref statistics, ref spyderStatistics);
        resultsDodge.ToStatistics(ref statistics, ref spyderStatistics);
        resultsEnemyChampions.ToStatistics(ref statistics, ref spyderStatistics);
        ResultsEnemyEntities.ToStatistics(ref statistics, ref spyderStatistics);

        return new StatisticsLists(statistics, spyderStatistics);
    }
}
