/*
 * Holds the results of a kiting and dodging training in four blocks that are reset, serialized and
 * deserialized together. In standard mode the score is a percentage built from attack optimization
 * minus penalties; in survival it is the number of waves survived. GetStatisticsList adds a
 * received-impacts line after the dodge and attack statistics.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultKitingDodge : ResultMobaData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsDodge resultsDodge = new ResultsDodge();
    public ResultsAttacks resultsAttacks = new ResultsAttacks();
    public ResultsEnemyChampions resultsEnemyChampions = new ResultsEnemyChampions();

    /// <summary>
    /// Resets the dodge and enemy-attack counters and the survived-wave count.
    /// </summary>
    public override void InitializeValues()
    {
        resultsGeneral.wavesSurvived = 0;
        resultsDodge.abilitiesDodged = 0;
        resultsDodge.abilitiesReceived = 0;
        resultsEnemyChampions.enemyAttacksReceived = 0;
    }
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        resultsGeneral.Serialize(fs);
        resultsDodge.Serialize(fs);
        resultsAttacks.Serialize(fs);
        resultsEnemyChampions.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        resultsDodge.Deserialize(fs);
        resultsAttacks.Deserialize(fs);
        resultsEnemyChampions.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        float percentage = 0f;

        AttackStatisticsCounter attackStat = resultsAttacks.attackStatisticsCounter;

        // For example, an average optimization of 0.8 and an optimized share of 0.5 give 40.
        percentage += Mathf.RoundToInt(attackStat.AverageOptimizationPercentage * attackStat.AttacksOptimizedPercentage * 100);

        // Each ability received costs 5 and each enemy attack costs 10: with 2 and 1, 40 drops to
        // 20.
        percentage -= (resultsDodge.abilitiesReceived * 5 + resultsEnemyChampions.enemyAttacksReceived * 10);

        // Heavy penalties cannot push the score below 0, and it cannot exceed 100.
        percentage = Mathf.Clamp(percentage, 0f, 100f);

        score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? resultsGeneral.wavesSurvived : (int)percentage;
    }
    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> resultStatisticDatas = new();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> resultSpiderStatisticDatas = new();

        resultsDodge.ToStatistics(ref resultStatisticDatas, ref resultSpiderStatisticDatas);
        resultsAttacks.ToStatistics(ref resultStatisticDatas, ref resultSpiderStatisticDatas);
        var recievedImpactStat = new ResultStatisticData<SpriteListSO.ResultsSpritesEnum>
        {
            statName = "RESULT.RECEIVED_IMPACTS",
            result = resultsEnemyChampions.enemyAttacksReceived.ToString(),
            iconId = SpriteListSO.ResultsSpritesEnum.Failure
        };
        resultStatisticDatas.Add(recievedImpactStat);

        return new StatisticsLists(resultStatisticDatas, resultSpiderStatisticDatas);
    }
}
