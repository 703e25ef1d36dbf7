/*
 * Holds a mouse-precision training's StandardDefinition and five float settings, and copies them
 * into and out of one flat string-keyed dictionary. Serialize writes the base entries, the
 * definition, then each float under its field name. Deserialize rebuilds the definition and reads
 * each float back with ToFloat.
 */
using System.Collections.Generic;
using UnityEngine;


public class MousePrecisionWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;

    public float maxRadius;

    public float timeToReachMaxRadius;

    public float targetsPerSecond;

    /// <summary>
    /// trapProbability is stored as written; nothing in this class limits it to a range.
    /// </summary>
    public float trapProbability;

    public float afterHitDelay;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        fs.Add("maxRadius", maxRadius);

        fs.Add("timeToReachMaxRadius", timeToReachMaxRadius);

        fs.Add("targetsPerSecond", targetsPerSecond);

        fs.Add("trapProbability", trapProbability);

        fs.Add("afterHitDelay", afterHitDelay);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        maxRadius = FSConverter.ToFloat("maxRadius", fs, 0f);

        timeToReachMaxRadius = FSConverter.ToFloat("timeToReachMaxRadius", fs, 0f);

        targetsPerSecond = FSConverter.ToFloat("targetsPerSecond", fs, 0f);

        trapProbability = FSConverter.ToFloat("trapProbability", fs, 0f);

        afterHitDelay = FSConverter.ToFloat("afterHitDelay", fs, 0f);
    }
}
