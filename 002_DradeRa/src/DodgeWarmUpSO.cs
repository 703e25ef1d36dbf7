/*
 * Stores a dodge training's StandardDefinition plus two plain floats and copies them into and out
 * of a shared string-keyed dictionary. The float keys that Serialize writes are the ones
 * Deserialize reads, so renaming a key on one side alone breaks the round trip.
 */
using System.Collections.Generic;
using UnityEngine;


public class DodgeWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;

    public float targetLifeTime;
    public float spawnsPerSecond;


    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        fs.Add("targetLifeTime", targetLifeTime);
        fs.Add("spawnsPerSecond", spawnsPerSecond);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        targetLifeTime = FSConverter.ToFloat("targetLifeTime", fs, 0f);
        spawnsPerSecond = FSConverter.ToFloat("spawnsPerSecond", fs, 0f);
    }

}
