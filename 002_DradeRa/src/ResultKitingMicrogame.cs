/*
 * Holds the kiting drill results in three sections and resets, serializes, scores and lists them.
 * In survival the score is wavesSurvived; otherwise it is a 0–100 value from attack quality minus
 * hits taken.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultKitingMicrogame : ResultMobaData
{
    public ResultsGeneral resultsGeneral = new ResultsGeneral();
    public ResultsAttacks resultsAttacks = new ResultsAttacks();
    public ResultsEnemyChampions resultsEnemyChampions = new ResultsEnemyChampions();
	public override void InitializeValues()
	{
        resultsEnemyChampions.enemyAttacksReceived = 0;
        resultsGeneral.wavesSurvived = 0;
    }
	public override void Serialize(Dictionary<string, object> fs)
	{
		// Deserialize reads the sections in this same order.
		base.Serialize(fs);
		resultsGeneral.Serialize(fs);
		resultsAttacks.Serialize(fs);
		resultsEnemyChampions.Serialize(fs);
	}

	public override void Deserialize(Dictionary<string, object> fs)
	{
        base.Deserialize(fs);
        resultsGeneral.Deserialize(fs);
        resultsAttacks.Deserialize(fs);
        resultsEnemyChampions.Deserialize(fs);
    }

    public override void CalculateScore()
    {
        AttackStatisticsCounter statistics = resultsAttacks.attackStatisticsCounter;
        // Each hit taken costs 10 points. Example: 0.8 × 0.9 × 100 = 72, minus 2 hits = 52; the
        // clamp keeps the result between 0 and 100.
        int score = Mathf.RoundToInt(statistics.AverageOptimizationPercentage * statistics.AttacksOptimizedPercentage * 100 - resultsEnemyChampions.enemyAttacksReceived * 10);
        score = Mathf.Clamp(score, 0, 100);
        this.score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? resultsGeneral.wavesSurvived : score;
    }

    public override StatisticsLists GetStatisticsList()
	{
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> wholeData = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiderStatistics = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();

        // Only the attack and enemy sections feed the statistics lists; resultsGeneral is not
        // included.
        resultsAttacks.ToStatistics(ref wholeData, ref spiderStatistics);
        resultsEnemyChampions.ToStatistics(ref wholeData, ref spiderStatistics);

        return new StatisticsLists(wholeData, spiderStatistics);
    }
}
