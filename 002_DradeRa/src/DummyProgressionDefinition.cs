/*
 * Progression variant of the dummy settings, in which speed and spawn rate are logarithmic
 * objects. They write themselves under "dummySpeed" and "dummiesPerSecond", the same key names the
 * plain variant uses for single numbers.
 */
using System.Collections.Generic;

public class DummyProgressionDefinition : DummyDefinitionBase
{
    public IntLogaritmic dummySpeed;
    public FloatLogaritmic dummiesPerSecond;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        dummySpeed.Serialize("dummySpeed", fs);
        dummiesPerSecond.Serialize("dummiesPerSecond", fs);
    }
    
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        dummySpeed = new IntLogaritmic("dummySpeed", fs);
        dummiesPerSecond = new FloatLogaritmic("dummiesPerSecond", fs);
    }
}
