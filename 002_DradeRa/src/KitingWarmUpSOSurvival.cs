/*
 * Survival form of the kiting settings: each of the five tuning values is a FloatLogaritmic, and
 * the definitions are the survival and click-spawn progression types. Serialize writes the base
 * entries, then the definitions, then each value under its name. Deserialize rebuilds every object
 * from the same dictionary.
 */
using System.Collections.Generic;
using UnityEngine;


public class KitingWarmUpSOSurvival : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public WarmUpClickSpawnProgressionDefinition warmUpClickSpawnDefinition;

    public FloatLogaritmic speed;

    public FloatLogaritmic orbSize;

    public FloatLogaritmic minDistance;
    public FloatLogaritmic maxDistance;
    public FloatLogaritmic centralOrblifeTime;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);

        warmUpClickSpawnDefinition.Serialize(fs);


        // Each FloatLogaritmic writes its own entries under the name given here. Deserialize
        // passes the same names to the constructor, which is what lets the values round-trip.
        speed.Serialize("speed", fs);

        orbSize.Serialize("orbSize", fs);

        minDistance.Serialize("minDistance", fs);
        maxDistance.Serialize("maxDistance", fs);
        centralOrblifeTime.Serialize("centralOrblifeTime", fs);

    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        warmUpClickSpawnDefinition = new WarmUpClickSpawnProgressionDefinition();
        warmUpClickSpawnDefinition.Deserialize(fs);


        speed = new FloatLogaritmic("speed", fs);

        orbSize = new FloatLogaritmic("orbSize", fs);

        minDistance = new FloatLogaritmic("minDistance", fs);
        maxDistance = new FloatLogaritmic("maxDistance", fs);
        centralOrblifeTime = new FloatLogaritmic("centralOrblifeTime", fs);

    }
}
