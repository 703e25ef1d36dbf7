/*
 * Gives a random spawn position and says whether spawning is possible right now.
 */
using UnityEngine;

public interface ISpawnPositions
{
    Vector3 GetRandomPosition();
    bool canSpawn { get; }
}
