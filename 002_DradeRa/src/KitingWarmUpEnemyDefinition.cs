/*
 * Settings for warm-up targets: spawn rate, a cap on their count, move-speed and size ranges, and
 * health. Each field maps to a key of the same name. health and maxTargets are ints and the rest
 * are floats, and Deserialize reads each with the matching converter.
 */
using System.Collections.Generic;

public class KitingWarmUpEnemyDefinition : IFSSerializable
{
    public float targetsPerSecond;
    public int health;
    public float maxSize;
    public float minSize;

    public int maxTargets;
    public float minMoveSpeed;
    public float maxMoveSpeed;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("targetsPerSecond", targetsPerSecond);

        fs.Add("maxTargets", maxTargets);
        fs.Add("minMoveSpeed", minMoveSpeed);
        fs.Add("maxMoveSpeed", maxMoveSpeed);

        fs.Add("health", health);
        fs.Add("maxSize", maxSize);
        fs.Add("minSize", minSize);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        targetsPerSecond = FSConverter.ToFloat("targetsPerSecond", fs);

        maxTargets = FSConverter.ToInt("maxTargets", fs);
        minMoveSpeed = FSConverter.ToFloat("minMoveSpeed", fs);
        maxMoveSpeed = FSConverter.ToFloat("maxMoveSpeed", fs);

        health = FSConverter.ToInt("health", fs);
        maxSize = FSConverter.ToFloat("maxSize", fs);
        minSize = FSConverter.ToFloat("minSize", fs);
    }
}
