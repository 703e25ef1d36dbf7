/*
 * Abstract warm-up enemy settings: subclasses share the four spawn and movement fields but choose
 * their own keys.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class WarmupEnemyDefinition : IFSSerializable
{
    public int enemyAmountPerSpawn;
    public float enemySpawnsPerSecond;
    public float size;
    public float speed;
    public abstract void Serialize(Dictionary<string, object> fs);

    public abstract void Deserialize(Dictionary<string, object> fs);
}
