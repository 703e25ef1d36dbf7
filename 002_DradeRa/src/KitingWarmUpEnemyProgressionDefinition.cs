/*
 * Progression version of the warm-up target settings. The sizes stay plain floats, while rate,
 * count, health and move speeds are logarithmic objects that write themselves under their names.
 */
using System.Collections.Generic;

public class KitingWarmUpEnemyProgressionDefinition : IFSSerializable
{
    public float maxSize;
    public float minSize;
    public FloatLogaritmic targetsPerSecond;
    public IntLogaritmic maxTargets;
    public IntLogaritmic targetHealth;
    public FloatLogaritmic targetMinMoveSpeed;
    public FloatLogaritmic targetMaxMoveSpeed;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("maxSize", maxSize);
        fs.Add("minSize", minSize);
        targetsPerSecond.Serialize("targetsPerSecond", fs);
        maxTargets.Serialize("maxTargets", fs);
        // Health is stored as "targetHealth" and the move speeds as "targetMinMoveSpeed" and
        // "targetMaxMoveSpeed". These differ from the plain definition's keys, so the two forms do
        // not share these entries.
        targetHealth.Serialize("targetHealth", fs);
        targetMinMoveSpeed.Serialize("targetMinMoveSpeed", fs);
        targetMaxMoveSpeed.Serialize("targetMaxMoveSpeed", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        maxSize = FSConverter.ToFloat("maxSize", fs);
        minSize = FSConverter.ToFloat("minSize", fs);

        targetsPerSecond = new FloatLogaritmic("targetsPerSecond", fs);
        maxTargets = new IntLogaritmic("maxTargets", fs);
        targetHealth = new IntLogaritmic("targetHealth", fs);
        targetMinMoveSpeed = new FloatLogaritmic("targetMinMoveSpeed", fs);
        targetMaxMoveSpeed = new FloatLogaritmic("targetMaxMoveSpeed", fs);
    }
}
