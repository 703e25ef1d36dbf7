/*
 * Progression form of the minion settings. The threshold and both decay bounds are FloatLogaritmic
 * objects, each stored and rebuilt under a key matching its field.
 */
using System.Collections.Generic;

public class LastHitWarmUpMinionProgressionDefinition : IFSSerializable
{
    public FloatLogaritmic lifeThresHold;
    public FloatLogaritmic minHealthDecay;
    public FloatLogaritmic maxHealthDecay;

    public void Serialize(Dictionary<string, object> fs)
    {
        lifeThresHold.Serialize("lifeThresHold", fs);
        minHealthDecay.Serialize("minHealthDecay", fs);
        maxHealthDecay.Serialize("maxHealthDecay", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        lifeThresHold = new FloatLogaritmic("lifeThresHold", fs);
        minHealthDecay = new FloatLogaritmic("minHealthDecay", fs);
        maxHealthDecay = new FloatLogaritmic("maxHealthDecay", fs);
    }
}
