/*
 * Survival form of the key-rain settings: progression definitions for spheres and key groups,
 * FloatLogaritmic values for the key percentage and spawn rate, and a plain linesDistance float.
 * All parts share one flat string-keyed dictionary with the base class, so every key written must
 * be unique there.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class KeyRainWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public WU0SphereProgressionDefinition sphereDefinition;

    public WU0KeyGroupsInputProgressionDefinition KeyGroupsInputDefinition;

    public FloatLogaritmic keyPercentage;

    public FloatLogaritmic spawnsPerSecond;

    public float linesDistance;


    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        sphereDefinition.Serialize(fs);

        KeyGroupsInputDefinition.Serialize(fs);


        keyPercentage.Serialize("keyPercentage", fs);
        spawnsPerSecond.Serialize("spawnsPerSecond", fs);
        fs.Add("linesDistance", linesDistance);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        sphereDefinition = new WU0SphereProgressionDefinition();
        sphereDefinition.Deserialize(fs);

        KeyGroupsInputDefinition = new WU0KeyGroupsInputProgressionDefinition();
        KeyGroupsInputDefinition.Deserialize(fs);


        // Both FloatLogaritmic values use the two-argument constructor and read the entries their
        // Serialize calls wrote under these names. linesDistance stays a plain float read with
        // ToFloat.
        keyPercentage = new FloatLogaritmic("keyPercentage", fs);
        spawnsPerSecond = new FloatLogaritmic("spawnsPerSecond", fs);
        linesDistance = FSConverter.ToFloat("linesDistance", fs, 0f);
    }
}
