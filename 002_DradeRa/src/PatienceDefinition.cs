/*
 * Holds a patience maximum and two per-second rates and stores them nested. Serialize builds an
 * inner dictionary under "patienceData", and Deserialize fetches that inner dictionary before
 * reading the three floats from it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatienceDefinition : IFSSerializable
{
    /// <summary>
    /// The initial values 100, 10 and 20 hold only until Deserialize replaces them with what is
    /// read, which passes 0 as the default argument.
    /// </summary>
    public float patienceMax = 100;

    public float patienceRegenerationPerSecond = 10;
    public float patienceDrainPerSecond = 20;


    public void Serialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> patienceData = new Dictionary<string, object>();
        patienceData.Add("patienceMax", patienceMax);
        patienceData.Add("patienceRegenerationPerSecond", patienceRegenerationPerSecond);
        patienceData.Add("patienceDrainPerSecond", patienceDrainPerSecond);

        fs.Add("patienceData", patienceData);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> patienceData = FSConverter.ToDictionary("patienceData", fs, true);
        patienceMax = FSConverter.ToFloat("patienceMax", patienceData, 0f, true);
        patienceRegenerationPerSecond = FSConverter.ToFloat("patienceRegenerationPerSecond", patienceData, 0f, true);
        patienceDrainPerSecond = FSConverter.ToFloat("patienceDrainPerSecond", patienceData, 0f, true);
    }
}
