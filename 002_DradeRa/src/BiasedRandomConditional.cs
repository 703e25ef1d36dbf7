using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BiasedRandomConditional : Conditional
{
    [Header("Input")]
    public SharedFloat RandomBias;

    /// <summary>
    /// For example, bias 0.5 gives exponent 0.6 and a probability of about 0.66. Bias 0 never
    /// succeeds, and bias 1 always does.
    /// </summary>
    public override TaskStatus OnUpdate()
    {
        // Get bias value clamped to 0-1
        float bias = Mathf.Clamp01(RandomBias.Value);

        // Calculate exponent based on bias strength
        // Higher bias = lower exponent = more aggressive probability increase
        float exponent = Mathf.Lerp(1f, 0.2f, bias);

        // Apply exponential curve to make high probabilities much more likely
        float adjustedProbability = Mathf.Pow(bias, exponent);

        // Ensure the result stays within valid range
        adjustedProbability = Mathf.Clamp01(adjustedProbability);

        // Generate random value and compare with biased probability
        if (Random.value < adjustedProbability)
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }
}
