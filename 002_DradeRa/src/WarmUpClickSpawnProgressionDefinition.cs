/*
 * Progression form of the click-target settings: lifetime and rate are FloatLogaritmic values that
 * serialize themselves under their field names and are rebuilt from those names, so both must be
 * set before Serialize.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarmUpClickSpawnProgressionDefinition : IFSSerializable
{
    public FloatLogaritmic lifetime;
    public FloatLogaritmic clickTargetsPerSecond;


    public void Serialize(Dictionary<string, object> fs)
    {
        lifetime.Serialize("lifetime", fs);
        clickTargetsPerSecond.Serialize("clickTargetsPerSecond", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        lifetime = new FloatLogaritmic("lifetime", fs);
        clickTargetsPerSecond = new FloatLogaritmic("clickTargetsPerSecond",fs);
    }
}
