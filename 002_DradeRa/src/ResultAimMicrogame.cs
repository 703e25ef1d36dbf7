/*
 * Stores the result of an aim microgame: ability hits and misses plus killed and failed target
 * counts, on top of the base result data. Serialize and Deserialize call the base first and then
 * both sub-results in the same order. CalculateScore blends both accuracies in timed mode and uses
 * the training time in survival mode.
 */
using System.Collections.Generic;

public class ResultAimMicrogame : ResultMobaData
{
    public ResultsAim resultsAim = new ResultsAim();
    public ResultsEnemyEntities ResultsEnemyEntities = new ResultsEnemyEntities();
    
	public override void InitializeValues() {
		resultsAim.abilityHits = 0;
		resultsAim.abilityMisses = 0;
        ResultsEnemyEntities.entitiesKilled = 0;
        ResultsEnemyEntities.entitiesFailed = 0;
	}

	/// <summary>
	/// Base data, aim results and entity counts are written here.
	/// </summary>
	public override void Serialize(Dictionary<string, object> fs) {
		base.Serialize(fs);
        resultsAim.Serialize(fs);
        ResultsEnemyEntities.Serialize(fs);
	}

	public override void Deserialize(Dictionary<string, object> fs) {
		base.Deserialize(fs);
        resultsAim.Deserialize(fs);
        ResultsEnemyEntities.Deserialize(fs);
	}
    
    public override void CalculateScore()
	{
		// Each percentage is halved with integer division before the two are summed, so kill rate
		// and ability accuracy weigh equally. An odd percentage loses its half point; for example,
		// 75 / 2 gives 37.
		int acc = EasingUtil.GetPercentage(ResultsEnemyEntities.entitiesKilled, ResultsEnemyEntities.entitiesKilled + ResultsEnemyEntities.entitiesFailed)/2;
		acc += EasingUtil.GetPercentage(resultsAim.abilityHits, resultsAim.abilityHits+resultsAim.abilityMisses)/2;

		var time = trainingTime;
		// Survival keys score on time, so the accuracy computed above is discarded for them.
		score = EasingUtil.IsSurvival(trainingTitle.trainingKey) ? time : acc;
	}

    public override StatisticsLists GetStatisticsList()
    {
        List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>> statisticsList = new List<ResultStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>> spidersList = new List<ResultSpiderStatisticData<SpriteListSO.ResultsSpritesEnum>>();
        // Entity statistics are appended before aim statistics, which fixes their order in both
        // lists.
        ResultsEnemyEntities.ToStatistics(ref statisticsList, ref spidersList);
        resultsAim.ToStatistics(ref statisticsList, ref spidersList);
        return new StatisticsLists(statisticsList, spidersList);
    }
}
