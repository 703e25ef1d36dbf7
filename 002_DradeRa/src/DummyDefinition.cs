/*
 * Adds a speed and a spawn rate to the shared dummy settings, with the base keys written first
 * into the same dictionary.
 */
using System.Collections.Generic;

public class DummyDefinition : DummyDefinitionBase
{   
    public int dummySpeed;
    public float dummiesPerSecond;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        fs.Add("dummiesPerSecond", dummiesPerSecond);
        fs.Add("dummySpeed", dummySpeed);
    }
    
    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        // dummySpeed is read as an int and dummiesPerSecond as a float, matching the types
        // written.
        dummiesPerSecond = FSConverter.ToFloat("dummiesPerSecond", fs);
        dummySpeed = FSConverter.ToInt("dummySpeed", fs);
    }
}
