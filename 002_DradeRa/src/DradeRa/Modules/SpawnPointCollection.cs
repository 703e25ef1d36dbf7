using System.Collections.Generic;
using UnityEngine;

namespace DradeRa.Modules
{
    /// <summary>
    /// A simple ScriptableObject that holds a list of spawn-point positions
    /// and can publish them to a Blackboard.
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Spawners/Spawn Point Collection",
                     fileName = "SpawnPointCollection")]
    public class SpawnPointCollection : ScriptableObject
    {
        /// <summary>
        /// List of spawn-point positions.
        /// </summary>
        [Tooltip("The list of spawn points stored in world-space coordinates.")]
        public List<Vector3> spawnPoints = new List<Vector3>();

        /// <summary>
        /// Adds all stored spawn points under the specified Blackboard key.
        /// </summary>
        /// <param name="blackboard">Blackboard that receives the points.</param>
        /// <param name="blackboardKey">Key under which the list is published.</param>
        public void PublishToBlackboard(TrainingBlackboard blackboard, string blackboardKey)
        {
            // A null blackboard or an empty list leaves any value already stored under the key
            // unchanged.
            if (blackboard == null)
            {
                Debug.LogWarning("[SpawnPointCollection] Cannot publish points to a null Blackboard.");
                return;
            }

            if (spawnPoints == null || spawnPoints.Count == 0)
            {
                Debug.LogWarning($"[SpawnPointCollection] {name} has no spawn points to publish.");
                return;
            }

            // Add a copy so the Blackboard list is independent of the SO.
            blackboard.SetValue(blackboardKey, new List<Vector3>(spawnPoints));
        }
    }
}
