/*
 * Places entities on a ring around the container and raises the spawn rate over time. ShouldSpawn
 * moves a spawns-per-second rate from its start value toward a cap and fires when an accumulated
 * timer crosses the current interval. GetSpawnPosition takes a random direction and a distance
 * between the effective inner radius and maxRadius, then snaps the point onto the NavMesh unless
 * that is turned off.
 */
using UnityEngine;
using UnityEngine.AI;
using DradeRa.Runtime;

namespace DradeRa.Modules
{
    [CreateAssetMenu(
        menuName = "Training/Modules/Spawners/Circular Progressive Spawner",
        fileName = "CircularProgressiveSpawner"
    )]
    [ModuleInfo("Spawners", "Circular Progressive Spawner", "Spawns entities in a circular pattern expanding over time.")]
    public class CircularProgressiveSpawner : SpawnerTModule
    {
        [Header("Positioning")]
        [UserEditable("Min Spawn Distance", Min = 0f, Max = 30f)]
        [BrainValue("Min Spawn Radius")]
        public float minRadius = 5f;
        [UserEditable("Max Spawn Distance", Min = 1f, Max = 40f)]
        [BrainValue("Max Spawn Radius")]
        public float maxRadius = 15f;

        [UserEditable("Radius Restriction", Min = 0f, Max = 20f)]
        [BrainValue("Spawn Radius Restriction %")]
        public OptionalFloat spawnRadiusRestrictionPercentage;

        [BrainValue("Ignore NavMesh")]
        public bool ignoreNavMesh = false;

        /// <summary>
        /// When the restriction is enabled, the inner radius moves toward maxRadius by the given
        /// fraction, clamped to 0..0.9 so it stays below maxRadius. With 5 and 15, a value of 0.5
        /// gives 10 and anything above 0.9 gives 14.
        /// </summary>
        private float EffectiveMinRadius()
        {
            if (!spawnRadiusRestrictionPercentage.enabled) return minRadius;
            float pct = Mathf.Clamp(spawnRadiusRestrictionPercentage.value, 0f, 0.9f);
            return minRadius + (maxRadius - minRadius) * pct;
        }

        [Header("Timing (Spawns Per Second)")]
        [BrainValue("Start Frequency")]
        [UserEditable("Start Frequency", Min = 0.1f, Max = 10f)]
        public FloatLogaritmic startFrequency = new FloatLogaritmic(0.5f);
        [BrainValue("Max Frequency")]
        [UserEditable("Max Frequency", Min = 0.1f, Max = 20f)]
        public FloatLogaritmic maxFrequency = new FloatLogaritmic(5f);
        [BrainValue("Frequency Gain")]
        [UserEditable("Freq Gain/s", Min = 0f, Max = 5f)]
        public float frequencyGainPerSecond = 0.1f;

        private float _currentFrequency;
        private float _timer;

        protected override void ResetState()
        {
            // The ??= restores the default frequency objects if either reference is null before
            // the start rate is read.
            startFrequency ??= new FloatLogaritmic(0.5f);
            maxFrequency   ??= new FloatLogaritmic(5f);
            _currentFrequency = startFrequency.GetValue();
            _timer            = 0f;
        }

        protected override bool ShouldSpawn(float dt)
        {
            // The rate grows linearly by frequencyGainPerSecond and stops growing once it reaches
            // the cap, though the last step can overshoot it slightly.
            if (_currentFrequency < maxFrequency.GetValue())
                _currentFrequency += frequencyGainPerSecond * dt;

            _timer += dt;
            // The interval is the reciprocal of the rate, so 0.5 spawns per second means one spawn
            // every 2 s, and the 0.001 floor keeps a zero rate from dividing by zero. Subtracting
            // rather than resetting keeps leftover time, but each call still returns at most one
            // spawn.
            float standardInterval = 1f / Mathf.Max(0.001f, _currentFrequency);
            if (_timer >= standardInterval) { _timer -= standardInterval; return true; }
            return false;
        }

        protected override Vector3 GetSpawnPosition()
        {
            Vector3 origin = _container.position;

            if (ignoreNavMesh)
            {
                return RandomRingPosition(origin, Random.Range(EffectiveMinRadius(), maxRadius));
            }

            const int   MaxAttempts   = 10;
            const float EdgeMargin    = 1f;     // Keep spawn points this far from the outer arena boundary
            const float NavSampleDist = 20f;    // Search distance — wide enough to find the floor from a far candidate
            const int   WalkableArea  = 1;
            NavMeshHit  hit;
            bool        found         = false;
            int         attempts      = 0;

            do
            {
                float distance = Random.Range(EffectiveMinRadius(), maxRadius);
                // Capping the distance one unit inside maxRadius keeps the sample point off the
                // outer edge; for example, 14.6 becomes 14 when maxRadius is 15.
                if (distance > maxRadius - EdgeMargin) distance = maxRadius - EdgeMargin;
                found = NavMesh.SamplePosition(RandomRingPosition(origin, distance), out hit, NavSampleDist, WalkableArea);
                attempts++;
            } while (!found && attempts < MaxAttempts);

            // After ten failed NavMesh samples, the container's own position is used.
            if (!found) return origin;
            return hit.position;
        }

        private static Vector3 RandomRingPosition(Vector3 origin, float distance)
        {
            // A zero vector stays zero when normalized, so it is replaced with up. The 2D
            // direction is then laid onto the XZ plane.
            Vector2 dir = Random.insideUnitCircle.normalized;
            if (dir == Vector2.zero) dir = Vector2.up;
            return origin + new Vector3(dir.x, 0f, dir.y) * distance;
        }

        protected override void OnAfterEntitySpawned(EntityTModule instance)
        {
            base.OnAfterEntitySpawned(instance);
            if (!ignoreNavMesh) return;

            GameObject prefab = instance != null ? instance.GetEntityPrefab() : null;
            Actor actor = prefab != null ? prefab.GetComponent<Actor>() : null;
            if (actor != null && actor.Pathfinder != null)
            {
                actor.Pathfinder.DeactivatePathfinder();
            }
        }

        public override string GetTemplateOptionName(SpawnerTemplateConfig cfg, int index)
        {
            if (cfg?.template is SmartChampionTModule smart)
                return smart.championKey.ToString();
            return base.GetTemplateOptionName(cfg, index);
        }

        public override void PopulateExtraControls(global::DradeRa.Runtime.SettingsControlContext ctx)
        {
            base.PopulateExtraControls(ctx);

            int selectedIdx = SelectedTemplateIndex;
            // SelectedTemplateIndex is treated as one-based, with 0 or less meaning no template,
            // so the list is indexed with selectedIdx - 1.
            if (selectedIdx <= 0 || moduleTemplates == null || selectedIdx > moduleTemplates.Count) return;
            if ((moduleTemplates[selectedIdx - 1]?.template) is not SmartChampionTModule smart) return;

            // championKey is looked up as a non-public instance field; if the lookup returns null,
            // no champion control is added.
            var fi = typeof(SmartChampionTModule).GetField("championKey",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (fi == null) return;
            ctx.AddGroupHeader("Champion");
            var fieldInfo = new global::DradeRa.Runtime.UserEditableFieldScanner.UserEditableFieldInfo
            {
                field        = fi,
                fieldPath    = "t.championKey",
                label        = "Champion",
                fieldType    = fi.FieldType,
                targetObject = smart,
            };
            ctx.AddControl(fieldInfo, ctx.GetOrCreateOverride("t.championKey"));
        }

    }
}
