/*
 * Picks a uniformly random serialized position among those at least _playerDistanceToDisable from
 * the champion player. If none qualify, canSpawn turns false and Vector3.zero comes back.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPositionsAwayFromPlayer : MonoBehaviour, ISpawnPositions
{
    [SerializeField] private Transform[] _positions;
    [SerializeField] private float _playerDistanceToDisable = 15;

    public bool canSpawn { get; private set; }

    public Vector3 GetRandomPosition()
    {
        List<Transform> availablePositions = new List<Transform>();
        foreach (var item in _positions)
        {
            // Squared lengths are compared, so the default of 15 means a squared distance of at
            // least 225.
            if ((item.position - MobaTrainingParent.GetChampionPlayer().transform.position).sqrMagnitude >= _playerDistanceToDisable * _playerDistanceToDisable)
            {
                availablePositions.Add(item);
            }
        }

        canSpawn = availablePositions.Count > 0;
        if (!canSpawn) return Vector3.zero;

        int randomPosition = Random.Range(0, availablePositions.Count);
        return availablePositions[randomPosition].position;
    }
}
