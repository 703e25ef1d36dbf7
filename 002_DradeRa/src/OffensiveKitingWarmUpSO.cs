/*
 * Keeps an offensive kiting training's StandardDefinition, two int settings and one float, and
 * moves them through a flat string-keyed dictionary shared with the base class.
 */
using System.Collections.Generic;
using UnityEngine;


public class OffensiveKitingWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;

    public int initialTargetLife;
    public int targetLifeTime;

    public float targetMovementSpeed;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        fs.Add("initialTargetLife", initialTargetLife);
        fs.Add("targetLifeTime", targetLifeTime);

        fs.Add("targetMovementSpeed", targetMovementSpeed);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        // Both life values are ints and so are read with ToInt, while targetMovementSpeed, a
        // float, goes through ToFloat.
        initialTargetLife = FSConverter.ToInt("initialTargetLife", fs, 0);
        targetLifeTime = FSConverter.ToInt("targetLifeTime", fs, 0);

        targetMovementSpeed = FSConverter.ToFloat("targetMovementSpeed", fs, 0f);
    }
}
