/*
 * Progression form of the minion spawner settings. The cap and the rate are logarithmic objects
 * that write themselves into the dictionary by name and are rebuilt from it the same way.
 */
using System.Collections.Generic;

public class LastHitWarmUpMinionSpawnerProgressionDefinition : IFSSerializable
{
    public IntLogaritmic maxSpheres;
    public FloatLogaritmic targetsPerSecond;

    public void Serialize(Dictionary<string, object> fs)
    {
        maxSpheres.Serialize("maxSpheres", fs);
        targetsPerSecond.Serialize("targetsPerSecond", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        maxSpheres = new IntLogaritmic("maxSpheres", fs);
        targetsPerSecond = new FloatLogaritmic("targetsPerSecond", fs);
    }
}
