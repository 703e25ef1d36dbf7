/*
 * Survival form of the mouse-precision settings: afterHitDelay remains a plain float, while the
 * radius, the time to reach max radius, the spawn rate and the trap probability become
 * FloatLogaritmic values. All of them share one string-keyed dictionary with the base class and
 * the SurvivalDefinition.
 */
using System.Collections.Generic;
using UnityEngine;


public class MousePrecisionWarmUpSurvivalSO : TrainingParentSO
{
	public SurvivalDefinition trainingDefinition;

    public float afterHitDelay;

    public FloatLogaritmic maxRadius;

    public FloatLogaritmic timeToReachMaxRadius;

    public FloatLogaritmic targetsPerSecond;

    public FloatLogaritmic trapProbability;


    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        fs.Add("afterHitDelay", afterHitDelay);

        // Each FloatLogaritmic writes its own entries under the name passed here. Deserialize must
        // pass the identical name to the constructor to find them again.
        maxRadius.Serialize("maxRadius", fs);

        timeToReachMaxRadius.Serialize("timeToReachMaxRadius", fs);

        targetsPerSecond.Serialize("targetsPerSecond", fs);

        trapProbability.Serialize("trapProbability", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        afterHitDelay = FSConverter.ToFloat("afterHitDelay", fs, 0f);

        maxRadius = new FloatLogaritmic("maxRadius", fs);

        timeToReachMaxRadius = new FloatLogaritmic("timeToReachMaxRadius", fs);

        targetsPerSecond = new FloatLogaritmic("targetsPerSecond", fs);

        trapProbability = new FloatLogaritmic("trapProbability", fs);
    }
}
