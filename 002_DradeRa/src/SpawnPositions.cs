/*
 * Returns a uniformly chosen transform's position from the serialized list and marks canSpawn
 * true.
 */
using UnityEngine;

public class SpawnPositions : MonoBehaviour, ISpawnPositions
{
    [SerializeField] private Transform[] _positions;

    public bool canSpawn { get; private set; }

    public Vector3 GetRandomPosition()
    {
        canSpawn = true;
        return _positions[Random.Range(0, _positions.Length)].position;
    }
}
