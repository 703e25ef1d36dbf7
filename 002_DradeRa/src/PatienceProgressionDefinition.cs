/*
 * Progression form of the patience settings, using the same nested "patienceData" dictionary.
 * patienceMax stays a plain float. The two rates are FloatLogaritmic values that serialize
 * themselves into the inner dictionary under their names and are rebuilt from it by the (name,
 * dictionary) constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatienceProgressionDefinition : IFSSerializable
{
    public float patienceMax = 100;

    public FloatLogaritmic patienceRegenerationPerSecond = new FloatLogaritmic(10);
    public FloatLogaritmic patienceDrainPerSecond = new FloatLogaritmic(20);


    public void Serialize(Dictionary<string, object> fs)
    {
        Dictionary<string, object> patienceData = new Dictionary<string, object>();
        patienceData.Add("patienceMax", patienceMax);
        patienceRegenerationPerSecond.Serialize("patienceRegenerationPerSecond", patienceData);
        patienceDrainPerSecond.Serialize("patienceDrainPerSecond", patienceData);

        // Uses the same outer key as PatienceDefinition, so both cannot be added to one dictionary
        // without Add throwing.
        fs.Add("patienceData", patienceData);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        Dictionary<string,object> patienceData = FSConverter.ToDictionary("patienceData",fs,true);
        patienceMax = FSConverter.ToFloat("patienceMax", patienceData, 0f, true);
        patienceRegenerationPerSecond = new FloatLogaritmic("patienceRegenerationPerSecond",patienceData);
        patienceDrainPerSecond = new FloatLogaritmic("patienceDrainPerSecond", patienceData);
        

    }
}
