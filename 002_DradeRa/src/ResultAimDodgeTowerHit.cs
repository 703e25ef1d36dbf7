/*
 * Holds one run's aim, dodge, enemy-kill and last-hit results and passes each step to the four
 * parts in the same order: reset, serialize, deserialize and building statistics. The score is the
 * aim hit percentage in normal mode and the training time in survival.
 */
using System.Collections.Generic;

public class ResultAimDodgeTowerHit : ResultMobaData
{
	public ResultsAim resultsAim = new ResultsAim();

	public ResultsDodge resultsDodge = new ResultsDodge();

	public ResultsEnemyEntities ResultsEnemyEntities = new ResultsEnemyEntities();

	public ResultsLasthit resultsLasthit = new ResultsLasthit();

	public override void InitializeValues()
	{
		resultsAim.abilityHits = 0;
		resultsAim.abilityMisses = 0;
		resultsDodge.abilitiesDodged = 0;
		resultsDodge.abilitiesReceived = 0;
		ResultsEnemyEntities.entitiesKilled = 0;
		ResultsEnemyEntities.entitiesFailed = 0;
		resultsLasthit.lastHitMinionDatas = new List<LastHitMinionData>();
	}

	public override void Serialize(Dictionary<string, object> fs)
	{
		base.Serialize(fs);
		resultsAim.Serialize(fs);
		resultsDodge.Serialize(fs);
		ResultsEnemyEntities.Serialize(fs);
		resultsLasthit.Serialize(fs);
	}

	public override void Deserialize(Dictionary<string, object> fs)
	{
		base.Deserialize(fs);
		resultsAim.Deserialize(fs);
		resultsDodge.Deserialize(fs);
		ResultsEnemyEntities.Deserialize(fs);
		resultsLasthit.Deserialize(fs);
	}

	public override void CalculateScore()
	{
		int num = 0;
		// Zero attempts leave the score at 0 instead of dividing by zero.
		if (resultsAim.abilityHits + resultsAim.abilityMisses != 0)
		{
			// Integer division truncates, e.g. 2 hits and 1 miss give 200 / 3 = 66.
			num = 100 * resultsAim.abilityHits / (resultsAim.abilityHits + resultsAim.abilityMisses);
		}
		// Survival scores by how long the player lasted, not by accuracy.
		score = (EasingUtil.IsSurvival(trainingTitle.trainingKey) ? trainingTime : num);
	}

	public override StatisticsLists GetStatisticsList()
	{
		List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statistics = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
		List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spiders = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
		resultsAim.ToStatistics(ref statistics, ref spiders);
		resultsDodge.ToStatistics(ref statistics, ref spiders);
		ResultsEnemyEntities.ToStatistics(ref statistics, ref spiders);
		resultsLasthit.ToStatistics(ref statistics, ref spiders);
		return new StatisticsLists(statistics, spiders);
	}
}
