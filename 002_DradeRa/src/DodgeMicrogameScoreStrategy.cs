/*
 * Scores a dodge microgame from a single curved dodge rate worth up to 100 points, or returns the
 * training time for survival trainings.
 */
using DradeRa;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "DodgeMicrogameScoreStrategy", menuName = "Training/Score Strategies/Dodge Microgame")]
public class DodgeMicrogameScoreStrategy : ScoreStrategySO
{
	private const float DODGE_RATE_WEIGHT = 100f;

	private const float DODGE_RATE_CURVE_EXPONENT = 1.75f;

	public override string[] RequiredResultComponents => new string[2] { "ResultsDodge", "ResultsGeneral" };

	public override int CalculateScore(ModularResult result)
	{
		ResultsDodge component = result.GetComponent<ResultsDodge>();
		int num = ((component != null) ? Mathf.Max(0, component.abilitiesDodged) : 0);
		int num2 = ((component != null) ? Mathf.Max(0, component.abilitiesReceived) : 0);
		// The survival check runs before the rate is computed, so survival scores never depend on
		// dodge counts.
		if (result.trainingTitle != null && EasingUtil.IsSurvival(result.trainingTitle.trainingKey))
		{
			return result.trainingTime;
		}
		return ScoreHelper.ToScore(ScoreHelper.CurvedPoints(ScoreHelper.Rate(num, num + num2), DODGE_RATE_WEIGHT, DODGE_RATE_CURVE_EXPONENT));
	}
}
