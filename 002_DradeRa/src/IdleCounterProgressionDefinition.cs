/*
 * Holds the stop time as a FloatProgression spread over three keys.
 */
using System.Collections.Generic;

public class IdleCounterProgressionDefinition : IFSSerializable
{
    public FloatProgression stopSeconds;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("stopSecondsInitial", stopSeconds.initialValue);
        fs.Add("stopSecondsProgressionValue", stopSeconds.progressionValue);
        // The cycle is stored under "stopSecondsProgressionTime", not a name ending in Cycle.
        // Deserialize reads that same key, so the two must change together.
        fs.Add("stopSecondsProgressionTime", stopSeconds.progressionCycle);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        stopSeconds = new FloatProgression(
            FSConverter.ToFloat("stopSecondsInitial", fs),
            FSConverter.ToFloat("stopSecondsProgressionValue", fs),
            FSConverter.ToFloat("stopSecondsProgressionTime", fs),
            null);
    }
}
