/*
 * Keeps a kiting training's settings, five floats plus a StandardDefinition and a click-spawn
 * definition, and copies them through one flat string-keyed dictionary. Serialize writes the base
 * entries, then the floats, then the two definitions. Deserialize reads them in the same order and
 * builds new definition objects.
 */
using System.Collections.Generic;
using UnityEngine;


public class KitingWarmUpSO : TrainingParentSO
{
    public float speed;

    public float orbSize;

    public float minDistance;
    public float maxDistance;
    public float centralOrblifeTime;

    public StandardDefinition trainingDefinition;

    public WarmUpClickSpawnDefinition warmUpClickSpawnDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        fs.Add("speed", speed);

        fs.Add("orbSize", orbSize);

        // These float keys share the dictionary with the definitions written below, so
        // Dictionary.Add throws if either definition also uses one of them.
        fs.Add("minDistance", minDistance);
        fs.Add("maxDistance", maxDistance);
        fs.Add("centralOrblifeTime", centralOrblifeTime);

        trainingDefinition.Serialize(fs);

        warmUpClickSpawnDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        speed = FSConverter.ToFloat("speed", fs, 0f);

        orbSize = FSConverter.ToFloat("orbSize", fs, 0f);

        minDistance = FSConverter.ToFloat("minDistance", fs, 0f);
        maxDistance = FSConverter.ToFloat("maxDistance", fs, 0f);
        centralOrblifeTime = FSConverter.ToFloat("centralOrblifeTime", fs, 0f);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        warmUpClickSpawnDefinition = new WarmUpClickSpawnDefinition();
        warmUpClickSpawnDefinition.Deserialize(fs);
    }
}
