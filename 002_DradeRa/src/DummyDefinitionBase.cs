/*
 * Lifespan and spawn-radius restriction shared by the plain and progression dummy definitions.
 * Subclasses call these methods first and add their own keys to the same dictionary, so those keys
 * must differ from these two.
 */
using System.Collections.Generic;

public class DummyDefinitionBase : IFSSerializable
{
    public float dummyLifeSpan;
    public float spawnRadiusRestrictionPercentage;

    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("dummyLifeSpan", dummyLifeSpan);
        fs.Add("spawnRadiusRestrictionPercentage", spawnRadiusRestrictionPercentage);
    }
    
    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        dummyLifeSpan = FSConverter.ToFloat("dummyLifeSpan", fs);
        spawnRadiusRestrictionPercentage = FSConverter.ToFloat("spawnRadiusRestrictionPercentage", fs);
    }
}
