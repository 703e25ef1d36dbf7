/*
 * Scores an aim microgame as the average of a kill ratio and a hit ratio, or as the training time
 * when the training is a survival one.
 */
using DradeRa;
using UnityEngine;

[CreateAssetMenu(fileName = "AimMicrogameScoreStrategy", menuName = "Training/Score Strategies/Aim Microgame")]
public class AimMicrogameScoreStrategy : ScoreStrategySO
{
	public override string[] RequiredResultComponents => new string[2] { "ResultsAim", "ResultsEnemyEntities" };

	public override int CalculateScore(ModularResult result)
	{
		ResultsAim component = result.GetComponent<ResultsAim>();
		ResultsEnemyEntities component2 = result.GetComponent<ResultsEnemyEntities>();
		int num = ((component != null) ? component.abilityHits : 0);
		int num2 = ((component != null) ? component.abilityMisses : 0);
		int num3 = ((component2 != null) ? component2.entitiesKilled : 0);
		int num4 = ((component2 != null) ? component2.entitiesFailed : 0);
		// Each ratio is halved with integer division before adding, so odd values lose their half:
		// 75 and 75 give 37 + 37 = 74.
		int num5 = EasingUtil.GetPercentage(num3, num3 + num4) / 2;
		num5 += EasingUtil.GetPercentage(num, num + num2) / 2;
		int result2 = result.trainingTime;
		bool flag = false;
		if (result.trainingTitle != null)
		{
			flag = EasingUtil.IsSurvival(result.trainingTitle.trainingKey);
		}
		if (!flag)
		{
			return num5;
		}
		return result2;
	}
}
