using UnityEngine;

// Shared placement probe for terrain-like obstacles: a box cast down at a point for static checks
// and a stretched box along a cast/move segment, both filtered to the terrain layer and
// the categories a caller wants to react to (see TerrainBoundsCategory).
public static class TerrainProbe
{
    // The probe box starts PROBE_HEIGHT above the sampled point and is cast down PROBE_DEPTH.
    private const float PROBE_HEIGHT = 2f;
    private const float PROBE_DEPTH = 4f;

    // Half-thickness of the probe box.
    private const float PROBE_THICKNESS = 0.05f;

    // Segment sample spacing for `GetDistanceBlockedByTerrain`, and the number of bisection steps used to refine an entry point.
    private const float PROBE_STEP = 0.25f;
    private const int PROBE_REFINEMENTS = 6;

    // Maximum number of hits read from a single box cast.
    private const int MAX_PROBE_HITS = 16;

    /// <summary>
    /// Shared buffer, so probes must not run concurrently; hits beyond 16 are dropped.
    /// </summary>
    private static readonly RaycastHit[] _hits = new RaycastHit[MAX_PROBE_HITS];

    /// <summary>
    /// How far along `direction` from `origin` (`distance` units long) terrain blocks movement, in the same
    /// units; `distance` means nothing along the whole segment is terrain.
    ///
    /// Two-pass: one box sweeping the whole segment at once (`IsTerrainOnSegment`) tells whether any blocking terrain
    /// is on it. If so, the segment is sampled every `PROBE_STEP` and the first blocked sample is refined by bisection.
    /// </summary>
    public static float GetDistanceBlockedByTerrain(Vector3 origin, Vector3 direction, float distance, float probeRadius,
        TerrainCategory blockers = TerrainCategory.All)
    {
        // Footprint is a square of side 2 × probeRadius and thickness 0.1.
        var probeHalfExtents = new Vector3(probeRadius, PROBE_THICKNESS, probeRadius);
        var minDistance = distance; // starts at the full length and only ever shrinks to a hit distance.

        // Cheap single cast first; the stepped sampling below runs only when the segment has
        // blocking terrain.
        if (IsTerrainOnSegment(origin, direction, distance, probeHalfExtents, blockers))
        {
            float lastClear = 0f;
            // With distance 1 this samples 0.25, 0.5 and 0.75, then the check below covers 1.
            for (float d = PROBE_STEP; d < distance; d += PROBE_STEP)
            {
                if (IsTerrainAt(origin + direction * d, probeHalfExtents, blockers))
                {
                    // Bisection between the last clear sample and this one narrows the 0.25 step
                    // to about 0.004 after 6 halvings.
                    minDistance = RefineTerrainEntry(origin, direction, lastClear, d, probeHalfExtents, blockers);
                    break;
                }
                lastClear = d;
            }
            // Loop only reaches PROBE_STEP distances strictly below `distance`, so the sample exactly
            // at `distance` still needs checking here if nothing earlier already reported a hit.
            if (minDistance >= distance && IsTerrainAt(origin + direction * distance, probeHalfExtents, blockers))
            {
                minDistance = RefineTerrainEntry(origin, direction, lastClear, distance, probeHalfExtents, blockers);
            }
        }

        // May be less than the first blocked sample: it is the last position known clear.
        return minDistance;
    }

    /// <summary>True if a box lifted `PROBE_HEIGHT` above `point` and cast down `PROBE_DEPTH` hits any collider in a category `blockers` counts as blocking.</summary>
    private static bool IsTerrainAt(Vector3 point, Vector3 halfExtents, TerrainCategory blockers)
    {
        // Starting above the point lets the cast hit terrain whose top is up to 2 units above and
        // 2 below the point.
        var center = point + Vector3.up * PROBE_HEIGHT;
        return ProbeHitsBlocker(center, halfExtents, Quaternion.identity, blockers);
    }

    /// <summary>
    /// True if a box covering the whole segment (centered `distance / 2` along `direction` from `origin`, its footprint
    /// stretched by the same `distance / 2` in that direction) hits any collider in a `blockers` category when cast down.
    /// </summary>
    private static bool IsTerrainOnSegment(Vector3 origin, Vector3 direction, float distance, Vector3 halfExtents, TerrainCategory blockers)
    {
        var center = origin + direction * (distance * 0.5f) + Vector3.up * PROBE_HEIGHT;
        var extendedHalfExtents = new Vector3(halfExtents.x, halfExtents.y, halfExtents.z + distance * 0.5f);
        // direction must be non-zero, since LookRotation needs it to orient the box.
        return ProbeHitsBlocker(center, extendedHalfExtents, Quaternion.LookRotation(direction), blockers);
    }

    /// <summary>
    /// True if a box cast down from `probeOrigin`, `PROBE_DEPTH` deep, hits any collider on the terrain layer
    /// whose category is in `blockers`.
    /// </summary>
    private static bool ProbeHitsBlocker(Vector3 probeOrigin, Vector3 halfExtents, Quaternion orientation, TerrainCategory blockers)
    {
        var hitCount = Physics.BoxCastNonAlloc(probeOrigin, halfExtents, Vector3.down, _hits, orientation, PROBE_DEPTH,
            TerrainObstacleCollider.TerrainLayerMask, QueryTriggerInteraction.Collide);
        for (var i = 0; i < hitCount; i++)
        {
            // TerrainCategory is used as bit flags; any shared bit counts as blocking.
            if ((TerrainBoundsCategory.Of(_hits[i].collider) & blockers) != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Binary-searches between `clear` (known no-terrain) and `blocked` (known terrain) for the entry point,
    /// returning the last distance known to be clear.
    /// </summary>
    private static float RefineTerrainEntry(Vector3 origin, Vector3 direction, float clear, float blocked,
        Vector3 halfExtents, TerrainCategory blockers)
    {
        for (var i = 0; i < PROBE_REFINEMENTS; i++)
        {
            var middle = (clear + blocked) * 0.5f;
            if (IsTerrainAt(origin + direction * middle, halfExtents, blockers))
            {
                blocked = middle;
            }
            else
            {
                clear = middle;
            }
        }
        return clear;
    }
}
