/*
 * Scores an aim-and-dodge training run from its aim, dodge and general result components,
 * combining four ratios into one weighted value, except in survival trainings, where the training
 * time is returned as the score instead.
 */
using DradeRa;
using UnityEngine;

[CreateAssetMenu(fileName = "AimDodgeScoreStrategy", menuName = "Training/Score Strategies/Aim Dodge")]
public class AimDodgeScoreStrategy : ScoreStrategySO
{
	public override string[] RequiredResultComponents => new string[3] { "ResultsAim", "ResultsDodge", "ResultsGeneral" };

	public override int CalculateScore(ModularResult result)
	{
		ResultsAim component = result.GetComponent<ResultsAim>();
		ResultsDodge component2 = result.GetComponent<ResultsDodge>();
		ResultsGeneral component3 = result.GetComponent<ResultsGeneral>();
		// Negative counters are clamped to zero, and a missing component counts as all zeros, so
		// every ratio below gets non-negative inputs.
		int num = ((component != null) ? Mathf.Max(0, component.abilityHits) : 0);
		int num2 = ((component != null) ? Mathf.Max(0, component.abilityMisses) : 0);
		int num3 = ((component2 != null) ? Mathf.Max(0, component2.abilitiesDodged) : 0);
		int num4 = ((component2 != null) ? Mathf.Max(0, component2.abilitiesReceived) : 0);
		float num5 = ((component2 != null) ? Mathf.Max(0f, component2.maximumDodgeTime) : 0f);
		int num6 = ((component3 != null) ? Mathf.Max(0, component3.maxCombo) : 0);
		// Dodged, received, hit and missed abilities are each counted once in this total, which is used as the divisor for max combo.
		int amount = num3 + num4 + num + num2;
		float num7 = 0f;
		// The weights 0.3, 0.55, 0.1 and 0.05 sum to 1, so the total stays on the same scale as
		// the helper's values; a hit value of 80, for example, adds 80 × 0.55 = 44.
		num7 += EasingUtil.GetPercentage(num3, num3 + num4) * 0.3f;
		num7 += EasingUtil.GetPercentage(num, num + num2) * 0.55f;
		// The longest dodge time is measured against the whole training time.
		num7 += EasingUtil.GetPercentage(num5, result.trainingTime) * 0.1f;
		num7 += EasingUtil.GetPercentage(num6, amount) * 0.05f;
		// Survival trainings ignore the weighted total and score by training time.
		if (result.trainingTitle != null && EasingUtil.IsSurvival(result.trainingTitle.trainingKey))
		{
			return result.trainingTime;
		}
		// The cast truncates, so a total of 87.9 becomes 87.
		return (int)num7;
	}
}
