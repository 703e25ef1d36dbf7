/*
 * Picks a uniformly random serialized position that lies outside every registered target's
 * exclusion radius, and each target is added with its own radius. If none of the positions
 * qualifies, a warning is logged, canSpawn turns false and Vector3.zero is returned.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPositionsAwayFromTargets : MonoBehaviour, ISpawnPositions
{
    [SerializeField] private Transform[] _positions;
    [SerializeField] private float _baseDistanceToDisable = 15;

    public List<TargetValues> _targets = new List<TargetValues>();

    public void AddTarget(Transform target, float distanceToDisable = -1)
    {
        // Passing -1, the default, falls back to _baseDistanceToDisable.
        if (distanceToDisable == -1) { distanceToDisable = _baseDistanceToDisable; }

        _targets.Add(new TargetValues() { transform = target, distanceToDisable = distanceToDisable });
    }

    public Vector3 GetRandomPosition()
    {
        List<Transform> availablePositions = new List<Transform>();

        foreach (var position in _positions)
        {
            bool canSpawn = true;
            foreach (var target in _targets)
            {
                // The comparison is strict, so a position exactly at the radius stays available.
                // One blocking target is enough to drop a position.
                if ((position.position - target.transform.position).sqrMagnitude < target.distanceToDisable * target.distanceToDisable)
                {
                    canSpawn = false;
                    break;
                }
            }

            if (canSpawn)
            {
                availablePositions.Add(position);
            }
        }

        // This assigns the property; the flag inside the loop is a separate local for a single
        // position.
        canSpawn = availablePositions.Count > 0;

        if (availablePositions.Count == 0)
        {
            Debug.LogWarning("No available spawn positions found.");
            return Vector3.zero;
        }

        int randomPosition = Random.Range(0, availablePositions.Count);
        return availablePositions[randomPosition].position;
    }

    public bool canSpawn { get; private set; }

    [System.Serializable]
    public struct TargetValues
    {
        public Transform transform;
        public float distanceToDisable;
    }
}
