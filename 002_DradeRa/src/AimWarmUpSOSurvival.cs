/*
 * Holds a survival aim training's settings and round-trips them through one flat string-keyed
 * dictionary that the base class and every sub-definition also write into. Serialize writes the
 * base entries, then the SurvivalDefinition, the radius and three FloatLogaritmic values.
 * Deserialize reads the same keys back into newly built objects.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

[System.Serializable]
public class AimWarmUpSOSurvival : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public float spawnRadius;
    public FloatLogaritmic targetLifeTime;
    public FloatLogaritmic targetSpeed;
    public FloatLogaritmic targetsPerSecond;


    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        // Dictionary.Add throws on a key that is already present, so no earlier writer into fs may
        // also use spawnRadius.
        fs.Add("spawnRadius", spawnRadius);

        targetLifeTime.Serialize("targetLifeTime", fs);
        targetSpeed.Serialize("targetSpeed", fs);
        targetsPerSecond.Serialize("targetsPerSecond", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        spawnRadius = FSConverter.ToFloat("spawnRadius", fs, 0f);

        targetLifeTime = new FloatLogaritmic("targetLifeTime", fs, null);
        targetSpeed = new FloatLogaritmic("targetSpeed", fs, null);
        targetsPerSecond = new FloatLogaritmic("targetsPerSecond", fs, null);
    }

}
