/*
 * Defines roam target spawn settings in two forms that share a base storing the spawn radius
 * restriction percentage. RoamTargetSpawnDefinition keeps fixed numbers and a speed range.
 * RoamTargetSpawnProgressionDefinition keeps logarithmic values that serialize themselves by name.
 * Both derived classes call the base first, so the radius key sits beside their own keys in one
 * flat dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoamTargetSpawnBaseDefinition : IFSSerializable
{
    public float spawnRadiusRestrictionPercentage;

    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("spawnRadiusRestrictionPercentage", spawnRadiusRestrictionPercentage);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        spawnRadiusRestrictionPercentage = FSConverter.ToFloat("spawnRadiusRestrictionPercentage", fs, 0f, true);
    }
}


public class RoamTargetSpawnDefinition : RoamTargetSpawnBaseDefinition
{
    public float minionsPerSecond;

    public RangeValues dummySpeedRange;

    public float minionsLifeSpan;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("minionsPerSecond", minionsPerSecond);
        // The speed range's Min and Max are stored under the meleeMinSpeed and meleeMaxSpeed keys,
        // and Deserialize reads those keys back in the same (min, max) order.
        fs.Add("meleeMinSpeed", dummySpeedRange.Min);
        fs.Add("meleeMaxSpeed", dummySpeedRange.Max);

        fs.Add("minionsLifeSpan", minionsLifeSpan);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        minionsPerSecond = FSConverter.ToFloat("minionsPerSecond", fs, 0f, true);
        dummySpeedRange = new RangeValues(FSConverter.ToFloat("meleeMinSpeed", fs, 0f, true), FSConverter.ToFloat("meleeMaxSpeed", fs, 0f, true));

        minionsLifeSpan = FSConverter.ToFloat("minionsLifeSpan", fs, 0f, true);
    }
}

public class RoamTargetSpawnProgressionDefinition : RoamTargetSpawnBaseDefinition
{
    public FloatLogaritmic targetsPerSecond;

    public IntLogaritmic targetsSpeedMin;
    public IntLogaritmic targetsSpeedMax;

    public FloatLogaritmic targetsLifeSpan;

    /// <summary>
    /// All four logarithmic fields must be set before this runs, because each one is dereferenced
    /// to serialize itself.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        targetsPerSecond.Serialize("targetsPerSecond", fs);

        targetsSpeedMin.Serialize("targetsSpeedMin", fs);
        targetsSpeedMax.Serialize("targetsSpeedMax", fs);

        targetsLifeSpan.Serialize("targetsLifeSpan", fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        targetsPerSecond = new FloatLogaritmic("targetsPerSecond", fs);
        // The speed bounds are integer logarithmic values, while the rate and the life span are
        // float ones, matching the field types that wrote them.
        targetsSpeedMin = new IntLogaritmic("targetsSpeedMin", fs);
        targetsSpeedMax = new IntLogaritmic("targetsSpeedMax", fs);
        targetsLifeSpan = new FloatLogaritmic("targetsLifeSpan", fs);
    }
}
