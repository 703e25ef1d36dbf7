/*
 * Chooses when to spawn and where, for the spawner base class: each tick the base class calls
 * ShouldSpawn, and a true result leads to GetSpawnPosition. ShouldSpawn holds back while the alive
 * count is at the cap, then fires once per interval derived from spawnFrequency, using _timer,
 * which ResetState zeroes. GetSpawnPosition narrows the point list by the index filter, then by
 * distance from the player, and picks uniformly at random. When the asset or Blackboard is missing
 * it returns the container origin; when no player is found or no point is far enough, it picks
 * from the unfiltered-by-distance pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DradeRa.Modules
{
    /// <summary>
    /// A SpawnerTModule that selects spawn positions from a SpawnPointCollection.
    /// 
    /// Points can be restricted to a comma-separated list of indices, and points
    /// closer to the player than minPlayerDistance are skipped when possible.
    /// </summary>
    [CreateAssetMenu(menuName = "Training/Modules/Spawners/Point Based Progressive Spawner",
                     fileName = "PointBasedProgressiveSpawner")]
    [ModuleInfo("Spawners", "Point Based Progressive Spawner",
                "Spawns entities at predefined points extracted from the Blackboard.")]
    public class PointBasedProgressiveSpawner : SpawnerTModule
    {
        /// <summary>
        /// Comma-separated point indices, e.g. "0, 2, x, 9" with four points keeps points 0 and 2;
        /// unparseable or out-of-range parts are dropped.
        /// </summary>
        [SerializeField] private string _enabledSpawnIndices = "";

        // ── BrainValue settings ──────────────────────────────

        [BrainValue("Min Distance to Player")]
        public float minPlayerDistance = 15f;

        [Header("Timing (Spawns Per Second)")]
        [BrainValue("Spawn Frequency"), UserEditable("Spawn Frequency")]
        public FloatLogaritmic spawnFrequency = new FloatLogaritmic(0.5f);

        [Header("Limits")]
        [BrainValue("Max Alive Entities"), UserEditable("Max Alive")]
        public FloatLogaritmic maxAliveEntities = new FloatLogaritmic(1f);

        [Header("Positioning")]
        [BrainValue("Spawn Points SO")]
        public SpawnPointCollection pointsSO;


        // ── Runtime state ────────────────────────────────────
        private float _timer;

        // ── SpawnerTModule abstract overrides ────────────────

        protected override void ResetState()
        {
            // Zeroing the timer makes the first spawn wait one full interval.
            _timer = 0f;

            if (spawnFrequency != null)
                spawnFrequency.SetCycle(new ProgressionTimerGenerator());
        }

        protected override bool ShouldSpawn(float dt)
        {
            // Returning before the timer advances pauses it while at the cap, so no backlog builds
            // up.
            if (_activeModules.Count >= maxAliveEntities.GetValue())
                return false;

            float freq = spawnFrequency.GetValue();
            _timer += dt;

            // The clamp avoids division by zero: a frequency of 0.5 gives 2 seconds, and 0 gives
            // 1000 seconds.
            float intervalInSeconds = 1f / Mathf.Max(0.001f, freq);

            if (_timer >= intervalInSeconds)
            {
                // Subtracting keeps the overshoot, e.g. 2.3 against 2 leaves 0.3. At most one
                // spawn is reported per call.
                _timer -= intervalInSeconds;
                return true;
            }

            return false;
        }

        protected override Vector3 GetSpawnPosition()
        {
            Vector3 origin = _container.position;

            // ── SO guard ──
            if (pointsSO == null)
            {
                Debug.LogError("[PointBasedProgressiveSpawner] pointsSO is NULL — " +
                               "assign a SpawnPointCollection in the inspector. Falling back to origin.");
                return origin;
            }

            if (pointsSO.spawnPoints == null || pointsSO.spawnPoints.Count == 0)
            {
                Debug.LogError($"[PointBasedProgressiveSpawner] pointsSO '{pointsSO.name}' " +
                               $"has no spawn points. Falling back to origin.");
                return origin;
            }

            // Get the pool of valid points
            List<Vector3> pool = pointsSO.spawnPoints;

            // Check if we have a filter string configured (-1 or empty = Spawn from anywhere)
            if (!string.IsNullOrWhiteSpace(_enabledSpawnIndices))
            {
                var filteredPool = new List<Vector3>();
                string[] indices = _enabledSpawnIndices.Split(',');
                foreach (string indexStr in indices)
                {
                    if (int.TryParse(indexStr.Trim(), out int idx))
                    {
                        if (idx >= 0 && idx < pointsSO.spawnPoints.Count)
                            filteredPool.Add(pointsSO.spawnPoints[idx]);
                    }
                }

                // An empty filtered result falls back to every point rather than failing.
                if (filteredPool.Count > 0)
                    pool = filteredPool;
            }

            // ── Player distance filter ──
            if (BrainRunner == null || BrainRunner.Blackboard == null)
            {
                // This check runs after filtering but still returns the origin, not a pool point.
                Debug.LogWarning("[PointBasedProgressiveSpawner] Blackboard missing, spawning at origin.");
                return origin;
            }

            Actor player = MobaTrainingParent.GetChampionPlayer();

            if (player == null)
            {
                Debug.LogWarning("[PointBasedProgressiveSpawner] No registered ChampionPlayer found, randomly picking a point.");
                // Without a player, no distance filter applies.
                return pool[UnityEngine.Random.Range(0, pool.Count)];
            }

            Vector3 playerPos = player.transform.position;

            // Comparing squared lengths skips the square root: 15 becomes 225.
            float minDistSqr = minPlayerDistance * minPlayerDistance;
            var validPool = new List<Vector3>();

            foreach (var point in pool)
                if ((point - playerPos).sqrMagnitude >= minDistSqr)
                    validPool.Add(point);

            // If all points are within minPlayerDistance of the player, fall back to
            // the full pool rather than returning the container origin silently.
            if (validPool.Count == 0)
            {
                Debug.LogWarning($"[{nameof(PointBasedProgressiveSpawner)}] No valid points outside minPlayerDistance={minPlayerDistance} — falling back to random point.");
                // The base class's CreateChildInstance still retries this method up to ten times
                // against its own distance field, so this point may be replaced.
                return pool[UnityEngine.Random.Range(0, pool.Count)];
            }

            // The integer Range excludes its upper bound, so every index is valid.
            return validPool[UnityEngine.Random.Range(0, validPool.Count)];
        }
    }
}
