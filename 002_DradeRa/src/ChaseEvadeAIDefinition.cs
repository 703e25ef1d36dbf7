/*
 * Holds two time ranges, one for chasing and one for evading. Each range is written to and read
 * from the shared dictionary under its own name passed to RangeValues.
 */
using System.Collections.Generic;

public class ChaseEvadeAIDefinition : IFSSerializable
{
    public RangeValues timeChasing;
    public RangeValues timeEvading;


    public virtual void Serialize(Dictionary<string, object> fs)
    {
        timeChasing.Serialize("timeChasing", fs);
        timeEvading.Serialize("timeEvading", fs);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        // New RangeValues objects are made before reading, so each field takes its values from the
        // dictionary.
        timeChasing = new RangeValues();
        timeChasing.Deserialize("timeChasing", fs);
        timeEvading = new RangeValues();
        timeEvading.Deserialize("timeEvading", fs);
    }
}
