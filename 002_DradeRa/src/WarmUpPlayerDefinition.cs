/*
 * Player size and speed for a warm-up, written to and read back from a shared dictionary under
 * "sizePlayer" and "speedPlayer".
 */
using System.Collections.Generic;
using UnityEngine;

public class WarmUpPlayerDefinition : IFSSerializable
{
    public float sizePlayer;
    public float speedPlayer;

    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("sizePlayer", sizePlayer);
        fs.Add("speedPlayer", speedPlayer);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        sizePlayer = FSConverter.ToFloat("sizePlayer", fs);
        speedPlayer = FSConverter.ToFloat("speedPlayer", fs);
    }
}
