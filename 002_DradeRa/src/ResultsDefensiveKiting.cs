/*
 * Collects the kiting drill's results: attack statistics, enemy champion counts and minion counts,
 * each stored, loaded and turned into display statistics by its own part. DefensiveKitingManager
 * fills the counts during the drill. The score is then either a ratio of kills to kills plus hits
 * taken, or a raw kill count in survival.
 */
using System.Collections.Generic;

[System.Serializable]
public class ResultsDefensiveKiting : ResultMobaData
{
    public ResultsAttacks resultsKiting = new ResultsAttacks();
    public ResultsEnemyChampions resultsEnemyChampions = new ResultsEnemyChampions();
    public ResultsEnemyEntities resultsEnemyMinions = new ResultsEnemyEntities();

    public override void InitializeValues()
    {
        // Only the kill and hit-taken counts are reset here. The counts of enemies not killed are
        // written by the manager when the drill ends.
        resultsEnemyChampions.enemyAttacksReceived = 0;
        resultsEnemyChampions.enemyMeleeChampionsKilled = 0;
        resultsEnemyMinions.entitiesKilled = 0;
    }

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        resultsKiting.Serialize(fs);
        resultsEnemyChampions.Serialize(fs);
        resultsEnemyMinions.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        resultsKiting.Deserialize(fs);
        resultsEnemyChampions.Deserialize(fs);
        resultsEnemyMinions.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        float totalEnemyKills = resultsEnemyMinions.entitiesKilled + resultsEnemyChampions.enemyMeleeChampionsKilled;
        // Share of kills among kills plus hits taken, as a percentage. For example, 8 kills and 2
        // hits taken give 8 / 10 * 100 = 80.
        var defensiveKitingScore = UnityEngine.Mathf.RoundToInt(totalEnemyKills /
                                                                (totalEnemyKills + resultsEnemyChampions.enemyAttacksReceived)* 100f);
        defensiveKitingScore = UnityEngine.Mathf.Clamp(defensiveKitingScore, 0, 100);
        var survivalScore = resultsEnemyChampions.enemyMeleeChampionsKilled + resultsEnemyMinions.entitiesKilled;
        // Survival scores the raw kill total. The other mode scores the clamped percentage.
        score = (trainingTitle.trainingKey.IsSurvival()) ? survivalScore : defensiveKitingScore;
    }

    public override StatisticsLists GetStatisticsList()
    {

        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> genericList = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> radarList = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        ResultStatisticData<SpriteListSO.ResultsSpritesEnum> stat = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>();

        stat = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.AUTOATTACK",
            result = EasingUtil.CombineStats(resultsKiting.attackStatisticsCounter.TotalAttacksOptimized, resultsKiting.attackStatisticsCounter.TotalAttacks),
            iconId = SpriteListSO.ResultsSpritesEnum.Attack
        };
        genericList.Add(stat);

        stat = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.AUTO_ATTACK.AVG_OPTIMIZATION",
            result = (resultsKiting.attackStatisticsCounter.AverageOptimizationPercentage * 100f).ToString("0") + "%",
            iconId = SpriteListSO.ResultsSpritesEnum.Percentage
        };
        genericList.Add(stat);

        stat = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>()
        {
            statName = "RESULT.AUTO_ATTACK.AVG_DEVIATION",
            result = resultsKiting.attackStatisticsCounter.AverageDeviation.ToString("0.00") + "s",
            iconId = SpriteListSO.ResultsSpritesEnum.Precision
        };
        genericList.Add(stat);

        // Champion and minion results append their own entries after the three attack entries.
        resultsEnemyChampions.ToStatistics(ref genericList, ref radarList);
        resultsEnemyMinions.ToStatistics(ref genericList, ref radarList);

        return new StatisticsLists(genericList, radarList);
    }
}
