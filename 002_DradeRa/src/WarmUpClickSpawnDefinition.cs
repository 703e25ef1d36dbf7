/*
 * Holds the lifetime and per-second rate of warm-up click targets, each stored as a float under
 * its field name and read back with 0 as the default argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarmUpClickSpawnDefinition : IFSSerializable
{
    public float lifetime;
    public float clickTargetsPerSecond;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("lifetime", lifetime);
        fs.Add("clickTargetsPerSecond", clickTargetsPerSecond);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        lifetime = FSConverter.ToFloat("lifetime", fs, 0f, true);
        clickTargetsPerSecond = FSConverter.ToFloat("clickTargetsPerSecond", fs, 0f, true);
    }
}
