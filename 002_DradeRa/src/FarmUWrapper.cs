/*
 * Scores last-hitting. Each listed minion at or below MinionHealthThreshold adds an urgency that
 * grows as its health falls. Three terms are added to a base: the average urgency, a logarithmic
 * bonus for how many such minions there are, and a square-root bonus for those under a quarter of
 * the threshold. FarmingBias then scales the total and raises its cap.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class FarmUWrapper : Composite
{
    [Header("Biases & Base Utility")]
    public SharedFloat FarmingBias;
    public SharedFloat BaseFarmUtility;

    [Header("Threshold")]
    public SharedFloat MinionHealthThreshold;

    [Header("Minion List")]
    public SharedMinionControllerList MinionList;

    public float resultUtility;

    [Header("Utility Scaling")]
    public SharedFloat BaseUtilityForOneMinion = 0.5f;
    public SharedFloat MaxUtilityBase = 0.7f;
    public SharedFloat VeryLowHealthBonus = 0.1f;

    public override float GetUtility()
    {
        float urgencySum = 0f;
        int candidateCount = 0;
        int veryLowCount = 0;

        foreach (MinionController minion in MinionList.Value)
        {
            if (minion == null)
                continue;

            float healthPercent = (float)minion.GetHealth() / (float)minion.GetMaxHealth();
            if (healthPercent > MinionHealthThreshold.Value)
                continue;

            // A minion exactly at the threshold still counts as a candidate, with urgency 0.
            float urgency = (MinionHealthThreshold.Value - healthPercent) / MinionHealthThreshold.Value;
            urgency = Mathf.Clamp01(urgency);

            if (healthPercent < MinionHealthThreshold.Value * 0.25f)
                veryLowCount++;

            urgencySum += urgency;
            candidateCount++;
        }

        if (candidateCount == 0)
        {
            resultUtility = 0f;
            return resultUtility;
        }

        float utility = BaseUtilityForOneMinion.Value;
        float averageUrgency = urgencySum / candidateCount;
        utility += (MaxUtilityBase.Value - BaseUtilityForOneMinion.Value) * averageUrgency * 0.8f;

        float countBonus = Mathf.Log((float)(1 + candidateCount)) * 0.05f;
        utility += countBonus;

        if (veryLowCount > 0)
        {
            float lowHealthBonus = VeryLowHealthBonus.Value * Mathf.Sqrt((float)veryLowCount);
            utility += lowHealthBonus;
        }

        utility *= 1f + FarmingBias.Value * 0.5f;

        float maxUtility = MaxUtilityBase.Value * (1f + FarmingBias.Value);
        // Example with threshold 0.5, minions at 25% and 10%, default scaling and bias 0:
        // urgencies 0.5 and 0.8 give 0.5 + 0.2 × 0.65 × 0.8 = 0.604. Adding ln 3 × 0.05 ≈ 0.055
        // and 0.1 for the one very low minion gives about 0.76, which is clamped to 0.7.
        resultUtility = Mathf.Clamp(utility, 0f, maxUtility);
        return resultUtility;
    }
}
