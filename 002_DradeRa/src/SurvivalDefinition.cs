/*
 * Stores the number of lives as one integer under "lives", read back with 0 as the default
 * argument.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurvivalDefinition : IFSSerializable
{
    public int lives;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("lives", lives);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        lives = FSConverter.ToInt("lives", fs, 0, true);
    }
}
