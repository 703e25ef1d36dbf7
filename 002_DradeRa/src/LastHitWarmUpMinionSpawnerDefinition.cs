/*
 * Holds a cap on spheres (an int) and a spawn rate (a float) for minions, stored under keys
 * matching the field names.
 */
using System.Collections.Generic;

public class LastHitWarmUpMinionSpawnerDefinition : IFSSerializable
{
    public int maxSpheres;
    public float targetsPerSecond;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("maxSpheres", maxSpheres);
        fs.Add("targetsPerSecond", targetsPerSecond);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        maxSpheres = FSConverter.ToInt("maxSpheres", fs);
        targetsPerSecond = FSConverter.ToFloat("targetsPerSecond", fs);
    }
}
