/*
 * Stores the training duration as a single integer under "trainingDuration", read back with 0
 * passed as the default argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class StandardDefinition : IFSSerializable
{
    public int trainingDuration;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("trainingDuration", trainingDuration);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        trainingDuration = FSConverter.ToInt("trainingDuration", fs, 0, true);
    }
}
