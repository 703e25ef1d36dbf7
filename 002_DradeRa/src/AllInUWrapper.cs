/*
 * Scores how attractive an all-in attack is, for a parent composite to weigh against other
 * options. GetUtility reads both champions' health fractions and the shared biases and returns a
 * value between BaseAllInUtility and 1. It also stores that value in result and logs it. For
 * execution, the task keeps going while its child index is in range and passes child statuses
 * through unchanged.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class AllInUWrapper : Composite
{
    [Header("Biases")]
    public SharedFloat AggressionBias;
    public SharedFloat BaseAllInUtility;
    public SharedFloat EnemyHealthThreshold;
    
    [Header("Related Input")]
    [Space(10)]
    public SharedChampionController ThisChampionController;
    public SharedChampionController EnemyChampionController;

    public float result;
    
    public override float GetUtility()
    {
        // Aggression shrinks the health threshold: bias 0 keeps it as set, and bias 1 halves it.
        float effectiveThreshold = EnemyHealthThreshold.Value * Mathf.Lerp(1f, 0.5f, AggressionBias.Value);
        float enemyHealth = GetEnemyPercentageHealth();
        // Example: an effective threshold of 0.4 with the enemy at 0.1 health gives (0.4 - 0.1) /
        // 0.4 = 0.75. An enemy at or above the threshold gives 0, and a threshold of 0 or below
        // also gives 0.
        float enemyFactor = effectiveThreshold > 0
            ? Mathf.Clamp01((effectiveThreshold - enemyHealth) / effectiveThreshold)
            : 0f;

        float thisHealth = GetThisPercentageHealth();
        float healthFactor = enemyFactor * thisHealth;

        // The exponent falls from 1 to 0.2 as aggression rises, which pulls fractional factors
        // toward 1; for example, 0.25^0.2 is about 0.76.
        float biasExponent = Mathf.Lerp(1f, 0.2f, AggressionBias.Value);
        float shapedHealthFactor = Mathf.Pow(healthFactor, biasExponent);
        
        float interpolation = Mathf.Clamp01(AggressionBias.Value * shapedHealthFactor);
        // With bias 0 the interpolation is 0, so the result is exactly BaseAllInUtility. A full
        // interpolation of 1 yields 1.
        result = Mathf.Lerp(BaseAllInUtility.Value, 1f, interpolation);

        Debug.Log(result);
        
        return result;
    }

    float GetThisPercentageHealth()
    {
        float thisMaxHealth = ThisChampionController.Value.GetMaxHealth();
        // The cast keeps the division in floating point, so the result is a fraction of max
        // health.
        float thisPercentageHealth = ((float)ThisChampionController.Value.GetHealth()) / thisMaxHealth;

        return thisPercentageHealth;
    }

    float GetEnemyPercentageHealth()
    {
        float enemyMaxHealth = EnemyChampionController.Value.GetMaxHealth();
        float enemyPercentageHealth = ((float)EnemyChampionController.Value.GetHealth()) / enemyMaxHealth;

        return enemyPercentageHealth;
    }

    public override bool CanExecute()
    {
        return CurrentChildIndex() < children.Count;
    }

    public override void OnChildExecuted(TaskStatus childStatus)
    {
        
    }

    public override void OnEnd()
    {
        
    }

    public override TaskStatus OverrideStatus(TaskStatus status)
    {
        return status;
    }
}
