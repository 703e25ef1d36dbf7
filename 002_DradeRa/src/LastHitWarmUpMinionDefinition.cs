/*
 * Holds a health threshold and a minimum and maximum health decay for warm-up minions.
 */
using System.Collections.Generic;

public class LastHitWarmUpMinionDefinition : IFSSerializable
{
    public float thresHold;
    public float minHealthDecay;
    public float maxHealthDecay;

    public void Serialize(Dictionary<string, object> fs)
    {
        // The threshold field is written under "lifeThresHold", the same key the progression
        // variant uses, and is read back from it.
        fs.Add("lifeThresHold", thresHold);
        fs.Add("minHealthDecay", minHealthDecay);
        fs.Add("maxHealthDecay", maxHealthDecay);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        thresHold = FSConverter.ToFloat("lifeThresHold", fs);
        minHealthDecay = FSConverter.ToFloat("minHealthDecay", fs);
        maxHealthDecay = FSConverter.ToFloat("maxHealthDecay", fs);
    }
}
