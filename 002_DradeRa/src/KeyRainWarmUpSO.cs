/*
 * Holds a key-rain training's settings: a StandardDefinition, sphere and key-group input
 * definitions, and three plain numbers. Serialize adds everything to one flat string-keyed
 * dictionary after the base class. Deserialize creates new definition objects and reads the
 * numbers back by the same keys.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class KeyRainWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;

    public int keyPercentage;

    public float frequency;

    public float linesDistance;

    public WU0SphereDefinition sphereDefinition;

    public WU0KeyGroupsInputDefinition KeyGroupsInputDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        sphereDefinition.Serialize(fs);

        KeyGroupsInputDefinition.Serialize(fs);


        fs.Add("keyPercentage", keyPercentage);
        fs.Add("frequency", frequency);
        fs.Add("linesDistance", linesDistance);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        sphereDefinition = new WU0SphereDefinition();
        sphereDefinition.Deserialize(fs);

        KeyGroupsInputDefinition = new WU0KeyGroupsInputDefinition();
        KeyGroupsInputDefinition.Deserialize(fs);


        // keyPercentage is an int field and so goes through ToInt, while frequency and
        // linesDistance are floats read through ToFloat.
        keyPercentage = FSConverter.ToInt("keyPercentage", fs, 0);

        frequency = FSConverter.ToFloat("frequency", fs, 0f);

        linesDistance = FSConverter.ToFloat("linesDistance", fs, 0f);
    }
}
