/*
 * Scores a defensive kiting run from three curved terms worth 65, 15 and 20 points, covering kills
 * against hits taken, average attack optimization, and attacks left uncancelled; survival
 * trainings instead return the kill count.
 */
using DradeRa;
using UnityEngine;

[CreateAssetMenu(fileName = "DefensiveKitingScoreStrategy", menuName = "Training/Score Strategies/Defensive Kiting")]
public class DefensiveKitingScoreStrategy : ScoreStrategySO
{
	/// <summary>
	/// Per-term weights, where 65 + 15 + 20 = 100; each paired exponent shapes how that term's rate
	/// turns into points.
	/// </summary>
	private const float KILLS_OVER_HITS_WEIGHT = 65f;

	private const float KILLS_OVER_HITS_CURVE_EXPONENT = 1.5f;

	private const float OPTIMIZATION_WEIGHT = 15f;

	private const float OPTIMIZATION_CURVE_EXPONENT = 1.1f;

	private const float AUTOS_NOT_CANCELLED_WEIGHT = 20f;

	private const float AUTOS_NOT_CANCELLED_CURVE_EXPONENT = 1.5f;

	public override string[] RequiredResultComponents => new string[3] { "ResultsEnemyChampions", "ResultsEnemyEntities", "ResultsAttackStats" };

	public override int CalculateScore(ModularResult result)
	{
		ResultsEnemyChampions component = result.GetComponent<ResultsEnemyChampions>();
		ResultsEnemyEntities component2 = result.GetComponent<ResultsEnemyEntities>();
		ResultsAttackStats component3 = result.GetComponent<ResultsAttackStats>();
		int num = ((component != null) ? Mathf.Max(0, component.enemyMeleeChampionsKilled) : 0);
		int num2 = ((component2 != null) ? Mathf.Max(0, component2.entitiesKilled) : 0);
		int num3 = ((component != null) ? Mathf.Max(0, component.enemyAttacksReceived) : 0);
		int num4 = ((component3 != null) ? Mathf.Max(0, component3.attacksOptimized) : 0);
		int num5 = ((component3 != null) ? Mathf.Max(0, component3.attacksCancelled) : 0);
		// The average optimization value is used directly, without the zero clamp applied to the
		// counters.
		float num6 = ((component3 != null) ? component3.AverageOptimizationPercentage : 0f);
		// Melee champion kills and entity kills count together, both for the first ratio and for
		// the survival score.
		int num7 = num + num2;
		// With 6 kills and 2 attacks received this is the rate of 6 out of 8.
		float x = ScoreHelper.Rate(num7, num7 + num3);
		// Optimized attacks against optimized plus cancelled ones, so 9 optimized and 1 cancelled
		// feed 9 out of 10.
		float x2 = ScoreHelper.Rate(num4, num4 + num5);
		int result2 = ScoreHelper.ToScore(ScoreHelper.CurvedPoints(x, KILLS_OVER_HITS_WEIGHT, KILLS_OVER_HITS_CURVE_EXPONENT) + ScoreHelper.CurvedPoints(num6, OPTIMIZATION_WEIGHT, OPTIMIZATION_CURVE_EXPONENT) + ScoreHelper.CurvedPoints(x2, AUTOS_NOT_CANCELLED_WEIGHT, AUTOS_NOT_CANCELLED_CURVE_EXPONENT));
		int result3 = num7;
		if (result.trainingTitle != null && EasingUtil.IsSurvival(result.trainingTitle.trainingKey))
		{
			return result3;
		}
		return result2;
	}
}
