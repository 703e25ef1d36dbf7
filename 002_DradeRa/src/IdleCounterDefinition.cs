/*
 * Holds a whole number of seconds and writes it to, or reads it from, the "stopSeconds" key.
 */
using System.Collections.Generic;

public class IdleCounterDefinition : IFSSerializable
{
    public int stopSeconds;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("stopSeconds", stopSeconds);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        stopSeconds = FSConverter.ToInt("stopSeconds", fs);
    }
}
