using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Finds each side's minion centre, a dividing line between the sides along the lane path, and a
/// safe-zone box for either side; keeps orientation state across calls, so one instance should
/// serve one lane.
/// </summary>
public class WaveUtilities
{
    public enum MinionSide { Enemy = 0, Ally = 1 }

    private readonly bool _shouldReloadMinionsList;

    // Angle/stability tuning (degrees)
    public float MaxAngleFromInitial = 45f;      // never exceed ±45° from the very first lanedir we computed
    public float MaxDegreesPerUpdate = 15f;      // rotate at most this much from last tick (XZ plane)
    public float MaxAngleFromHint    = 25f;      // keep current aligned with LaneForwardHint
    /// <summary>
    /// A sign flip in GetLaneDirection is taken only after this many consecutive calls disagree
    /// with the hint; any agreeing call resets the count.
    /// </summary>
    public int   FlipHysteresisFrames = 10;      // need N frames of opposite alignment before flipping

    // --- fields to keep separation line & stable perpendicular consistent ---
    private Vector3 _lastSepStart;
    private Vector3 _lastSepEnd;
    private bool    _hasLastSep;
    private int     _flipCounter;
    
    // Tunables
    private const float SeparationPercentileLow  = 0.10f; // 10% of minion spread to use as one end
    /// <summary>
    /// With 11 sorted projections the 10% and 90% samples sit at indices 1 and 9, so one stray
    /// minion at either edge does not stretch the line.
    /// </summary>
    private const float SeparationPercentileHigh = 0.90f; // 90% of minion spread to use as other end

    private const float MinSeparationThickness = 0.5f;
    private const float ClampWidthMin          = 2f;      // units; keep separation sane
    private const float ClampWidthMax          = 20f;     // units
    
    // Expected forward direction of the lane
    public Vector3 LaneForwardHint = Vector3.zero;

    public WaveUtilities(bool shouldReloadMinionsList = true)
    {
        _shouldReloadMinionsList = shouldReloadMinionsList;
        var currentTrainingData = TrainingConfig.GetCurrentTrainingData();
        LaneForwardHint = LanePathUtils.GetLaneDirection(currentTrainingData.GetLane(), currentTrainingData.GetSide());
        TryLoadPath(currentTrainingData.GetLane());
    }

    public WaveUtilities() : this(true)
    {
    }

    /// <summary>
    /// This constructor will not use portals, it will use lane only, if you wish to use portals use other constructors if provided
    /// </summary>
    /// <param name="lane"></param>
    /// <param name="side"></param>
    /// <param name="shouldReloadMinionsList"></param>
    public WaveUtilities(Lane lane, MapSide side, bool shouldReloadMinionsList = true)
    {
        _shouldReloadMinionsList = shouldReloadMinionsList;
        LaneForwardHint = LanePathUtils.GetLaneDirection(lane, side);
        TryLoadPath(lane);
    }

    /// <summary>
    /// Please note WaveUtilities will automatically unsubscribe from the portals on destruction.
    /// If you want to manually unsubscribe call UnsubscribeForMinions with the portals for such purpose.
    /// </summary>
    /// <param name="portals"></param>
    public WaveUtilities(params MinionSpawner[] portals)
    {
        // Minions arrive through spawn events here, so a tag rescan on every query would clear the
        // lists built from those events.
        _shouldReloadMinionsList = false;
        SubscribeForMinions(portals);
        var currentTrainingData = TrainingConfig.GetCurrentTrainingData();
        LaneForwardHint =
            LanePathUtils.GetLaneDirection(currentTrainingData.GetLane(), currentTrainingData.GetSide());
        TryLoadPath(currentTrainingData.GetLane());
    }

    /// <summary>
    /// Finalizers run on the garbage collector thread, so this unsubscribe may run off the Unity
    /// main thread; it only runs once the spawners no longer keep this instance alive through the
    /// handler.
    /// </summary>
    ~WaveUtilities()
    {
        if (_portals.Any())
        {
            UnsubscribeForMinions(_portals.ToArray());
        }
    }
    
    private readonly List<MinionSpawner> _portals = new();
    private readonly List<MinionController> _enemyMinions = new();
    private readonly List<MinionController> _allyMinions = new();
    
    // --- Runtime cache / state ---
    private readonly Dictionary<MinionController, Delegates.VoidVoidDelegate> _deathHandlers = new();
    private readonly Dictionary<MinionController, Actor> _deathActors = new();
    
    public MinionController[] GetEnemyMinions() => _enemyMinions.ToArray();
    public MinionController[] GetAllyMinions() => _allyMinions.ToArray();

    private Vector3 _smoothedLaneDir = Vector3.zero; // initialized on first call
    private Vector3 _initialLaneDir  = Vector3.zero;

    private Vector3 _stablePerp = Vector3.zero;           // cached perpendicular (only reassigned on big lane changes)
    private int     _laneSign = 1;                        // +1 or -1, your stable lane direction sign

    private Vector3[] _lanePath;
    private bool _hasPath;
    private const float LaneSmoothingAlpha = 0.2f;

    private void TryLoadPath(Lane lane)
    {
        // Path points are flattened to y = 0 so nearest-segment distances and tangents stay on the
        // XZ plane; fewer than two points leaves no segment, and callers fall back to the hint.
        _lanePath = LanePathUtils.GetPathCompleteTerrain(lane);

        _hasPath = _lanePath is { Length: > 1 };
        if (_hasPath)
        {
            for (int i = 0; i < _lanePath.Length; i++)
            {
                _lanePath[i].y = 0;
            }
        }
    }

    private void SubscribeForMinions(params MinionSpawner[] portals)
    {
        // With reloading on, the lists are rebuilt from tags before spawn events start adding to
        // them.
        TryReloadMinions();

        foreach (var minionSpawner in portals)
        {
            if (minionSpawner != null && !_portals.Contains(minionSpawner))
            {
                _portals.Add(minionSpawner);
                minionSpawner.OnActorSpawner += HandleActorSpawned;
            }
        }
    }

    public void UnsubscribeForMinions(params MinionSpawner[] portals)
    {
        TryReloadMinions();

        foreach (var minionSpawner in portals)
        {
            if (minionSpawner != null && _portals.Contains(minionSpawner))
            {
                minionSpawner.OnActorSpawner -= HandleActorSpawned;
                _portals.Remove(minionSpawner);
            }
        }
    }

    private void HandleActorSpawned(Actor actor)
    {
        if (actor == null) return;
        if (!actor.TryGetComponent<MinionController>(out var minion)) return;

        // A minion with neither tag is not listed but still gets a death handler, so its
        // dictionary entries are removed when it dies.
        if (minion.CompareTag("Enemies"))
        {
            if (!_enemyMinions.Contains(minion)) _enemyMinions.Add(minion);
        }
        else if (minion.CompareTag("Allies"))
        {
            if (!_allyMinions.Contains(minion)) _allyMinions.Add(minion);
        }

        Delegates.VoidVoidDelegate handler = null;
        // The handler removes itself and its dictionary entries, so each minion's death fires it
        // once and the dictionaries do not grow past the live minions.
        handler = () => { RemoveMinion(minion); actor.OnActorDead -= handler; _deathHandlers.Remove(minion); _deathActors.Remove(minion); };
        actor.OnActorDead += handler;
        _deathHandlers[minion] = handler;
        _deathActors[minion]   = actor;
    }

    private void RemoveMinion(MinionController minion)
    {
        if (minion == null) return;

        if (_deathHandlers.TryGetValue(minion, out var handler) &&
            _deathActors.TryGetValue(minion, out var actor) && actor != null)
        {
            actor.OnActorDead -= handler;
            _deathHandlers.Remove(minion);
            _deathActors.Remove(minion);
        }

        // A minion is in at most one list, so the ally list is only checked when the enemy list
        // did not hold it.
        if (_enemyMinions.Remove(minion)) return;
        _allyMinions.Remove(minion);
    }

    // Average position of one side's minions
    public Vector3 GetWaveCenter(MinionSide side)
    {
        TryReloadMinions();
        var list = (side == MinionSide.Enemy) ? _enemyMinions : _allyMinions;
        PruneNulls(list); // <-- update collection safely
        int count = list.Count;
        if (count == 0) return Vector3.zero;

        Vector3 sum = Vector3.zero;
        for (int i = 0; i < count; i++)
        {
            if (list[i] != null) sum += list[i].transform.position;
        }
        // Nulls were pruned above, so count matches the number of summed positions.
        return sum / count;
    }

    // Combined center from all Allies and Enemies
    public Vector3 GetCombinedWaveCenter()
    {
        TryReloadMinions();
        PruneNulls(_enemyMinions);
        PruneNulls(_allyMinions);

        int en = _enemyMinions.Count;
        int al = _allyMinions.Count;
        int total = en + al;
        if (total == 0) return Vector3.zero;

        Vector3 sum = Vector3.zero;
        for (int i = 0; i < en; i++) if (_enemyMinions[i] != null) sum += _enemyMinions[i].transform.position;
        for (int j = 0; j < al; j++) if (_allyMinions[j]  != null) sum += _allyMinions[j].transform.position;

        return sum / total;
    }

    public void GetSeparationLine(out Vector3 start, out Vector3 end)
    {
        TryReloadMinions();
        PruneNulls(_enemyMinions);
        PruneNulls(_allyMinions);

        // If one side missing, return last valid or fallback
        if (_enemyMinions.Count == 0 || _allyMinions.Count == 0)
        {
            if (_hasLastSep) { start = _lastSepStart; end = _lastSepEnd; return; }
            start = Vector3.zero; end = Vector3.forward; return;
        }

        Vector3 enemyCenter = GetWaveCenter(MinionSide.Enemy);
        Vector3 allyCenter  = GetWaveCenter(MinionSide.Ally);
        Vector3 combined    = GetCombinedWaveCenter();

        // Drive orientation from nearest path *direction*
        Vector3 forwardTangent;
        var anchor = GetAnchorOnPathNear(combined, out forwardTangent);

        // Orient tangent so it points "into" the battle (from enemies toward allies)
        Vector3 toEnemies = enemyCenter - anchor;  toEnemies.y = 0f;
        Vector3 toAllies  = allyCenter  - anchor;  toAllies .y = 0f;
        // The tangent is turned toward the side whose centre projects further along it, so the
        // result doesn't depend on which way the path was authored.
        if (Vector3.Dot(forwardTangent, toEnemies) < Vector3.Dot(forwardTangent, toAllies))
            forwardTangent = -forwardTangent;

        // Build perpendicular from that tangent (stable-ish if lanes are centered between teams)
        Vector3 perpDir = Vector3.Cross(Vector3.up, forwardTangent).normalized;
        perpDir = SafeDir(perpDir, Vector3.right);

        // Keeps the perpendicular on the same side as last call, so start and end don't swap
        // between frames.
        if (_stablePerp != Vector3.zero && Vector3.Dot(perpDir, _stablePerp) < 0f)
            perpDir = -perpDir;

        // Project minion positions onto perpDir and pick the spread band we use as the split
        var projections = new List<float>(_enemyMinions.Count + _allyMinions.Count);
        foreach (var enemyMinion in _enemyMinions)
        {
            if (enemyMinion != null)
            {
                projections.Add(Vector3.Dot(FlattenXZ(enemyMinion.transform.position) - anchor, perpDir));
            }
        }

        foreach (var allyMinion in _allyMinions)
        {
            if (allyMinion != null)
            {
                projections.Add(Vector3.Dot(FlattenXZ(allyMinion.transform.position) - anchor, perpDir));
            }
        }

        if (projections.Count == 0)
        {
            if (_hasLastSep) { start = _lastSepStart; end = _lastSepEnd; return; }
            start = anchor - perpDir * 0.25f; end = anchor + perpDir * 0.25f; return;
        }

        projections.Sort();
        float minProj = Percentile(projections, SeparationPercentileLow);
        float maxProj = Percentile(projections, SeparationPercentileHigh);

        // If spread is essentially zero, give it a slight artificial width so we still draw
        if (Mathf.Abs(maxProj - minProj) < 0.01f)
        {
            minProj -= 0.25f;
            maxProj += 0.25f;
        }

        // Clamp width so the HUD doesn't look huge/tiny
        float width = Mathf.Clamp(maxProj - minProj, ClampWidthMin, ClampWidthMax);
        float mid   = 0.5f * (maxProj + minProj);
        minProj = mid - width * 0.5f;
        maxProj = mid + width * 0.5f;

        start = anchor + perpDir * minProj;
        end   = anchor + perpDir * maxProj;

        _lastSepStart = start;
        _lastSepEnd   = end;
        _hasLastSep   = true;
        // Cached only after a successful build, so fallback returns never overwrite the last good
        // line.
        _stablePerp   = perpDir;
    }
    
    // Smoothed, clamped lane direction
    public Vector3 GetLaneDirection()
    {
        TryReloadMinions();

        Vector3 forwardTangent;
        var anchor = GetAnchorOnPathNear(GetCombinedWaveCenter(), out forwardTangent);
        Vector3 hint = (LaneForwardHint != Vector3.zero) ? SafeDir(FlattenXZ(LaneForwardHint), Vector3.forward) : Vector3.zero;

        // --- keep continuity: don't let path tangent flip abruptly
        // compare with smoothed first-run output to preserve sign
        if (_smoothedLaneDir != Vector3.zero)
        {
            if (Vector3.Dot(forwardTangent, _smoothedLaneDir) < 0f)
                forwardTangent = -forwardTangent;
        }

        // lock initial for clamping
        if (_initialLaneDir == Vector3.zero) _initialLaneDir = forwardTangent;

        // --- hint + hysteresis to prevent sudden 180 flips at fork/dead ends
        if (hint != Vector3.zero)
        {
            int newSign = (Vector3.Dot(forwardTangent, hint) >= 0f) ? 1 : -1;
            if (newSign != _laneSign)
            {
                _flipCounter++;
                if (_flipCounter >= FlipHysteresisFrames)
                {
                    _laneSign = newSign;
                    _flipCounter = 0;
                }
            }
            else _flipCounter = 0;

            forwardTangent *= _laneSign;
            // The hint clamp, initial clamp and per-call rotation limit are applied in that order,
            // so the rotation limit has the final say over how far the result moves from the last
            // value.
            forwardTangent = ClampAroundY(hint, forwardTangent, MaxAngleFromHint);
        }

        // never stray too far from the very first lane direction
        forwardTangent = ClampAroundY(_initialLaneDir, forwardTangent, MaxAngleFromInitial);

        // rate-limit frame-to-frame change
        if (_smoothedLaneDir != Vector3.zero)
            forwardTangent = RotateTowardsY(_smoothedLaneDir, forwardTangent, MaxDegreesPerUpdate);

        // small-angle smoothing
        if (_smoothedLaneDir == Vector3.zero) _smoothedLaneDir = forwardTangent;
        else _smoothedLaneDir = Vector3.Slerp(_smoothedLaneDir, forwardTangent, LaneSmoothingAlpha);
        
        return SafeDir(_smoothedLaneDir, (hint != Vector3.zero) ? hint : Vector3.forward);
    }


    public OrientedBox2D GetSafeZoneBox(MinionSide side, float width, float height, float offset = 0f)
    {
        Vector3 topLeft, topRight, bottomRight, bottomLeft;
        GetSafeZoneBounds(side, width, height, offset, out topLeft, out topRight, out bottomRight, out bottomLeft);

        // Positions on the ground plane (x,z)
        Vector3 centerWorld = (topLeft + bottomRight) * 0.5f;
        Vector2 center = new Vector2(centerWorld.x, centerWorld.z);

        // Half width (along X span) and half height (along Z span)
        float halfW = Vector3.Distance(topLeft, topRight) * 0.5f;
        float halfH = Vector3.Distance(topLeft, bottomLeft) * 0.5f;

        // Rotation from +Z axis to the top edge (robust & readable)
        Vector3 baselineDir = (topRight - topLeft).normalized;
        // Atan2(x, z) measures from +Z toward +X: an edge along +X gives 90 and one along +Z gives
        // 0.
        float rot = Mathf.Atan2(baselineDir.x, baselineDir.z) * Mathf.Rad2Deg;

        return new OrientedBox2D
        {
            Center = center,
            HalfExtents = new Vector2(halfW, halfH),
            Rotation = rot
        };
    }

    public void GetSafeZoneBounds(
        MinionSide side, float width, float height,
        out Vector3 topLeft, out Vector3 topRight, out Vector3 bottomRight, out Vector3 bottomLeft)
    {
        GetSafeZoneBounds(side, width, height, 0f, out topLeft, out topRight, out bottomRight, out bottomLeft);
    }

    public void GetSafeZoneBounds(
        MinionSide side, float width, float height, float offset,
        out Vector3 topLeft, out Vector3 topRight, out Vector3 bottomRight, out Vector3 bottomLeft)
    {
        TryReloadMinions();
        // 1. Get the two ends as WORLD POINTS
        Vector3 p1, p2;
        GetSeparationLine(out p1, out p2);
        // The box is anchored at the separation line's midpoint, not at either team centre.
        Vector3 anchor = (p1 + p2) * 0.5f;

        // 2. Get the two teams' *stable* centers (unchanged by HUDs)
        Vector3 enemyCenter = GetWaveCenter(MinionSide.Enemy);
        Vector3 allyCenter  = GetWaveCenter(MinionSide.Ally);

        // 3. Our one “lane” axis (path‐following tangent)
        Vector3 forward = GetLaneDirection();

        // Disambiguate tangent sign by team center (prevents flip at path bends)
        {
            Vector3 toEnemy = enemyCenter - anchor;
            Vector3 toAlly  = allyCenter  - anchor;
            // Flips forward toward the side whose centre projects further along it, as in
            // GetSeparationLine; step 5 then sets the final sign from the chosen side.
            if (Vector3.Dot(forward, toEnemy) < Vector3.Dot(forward, toAlly))
                forward = -forward;
        }
        
        // …and a perpendicular for the width side
        Vector3 perp = SafeDir(Vector3.Cross(Vector3.up, forward), Vector3.right);
        
        // 4. Pick which center we’re “expanding away” from
        Vector3 teamCenter   = (side == MinionSide.Enemy)
            ? enemyCenter
            : allyCenter;

        // 5. Force `forward` to point away from that team’s center, so we never wrap behind you
        //    (we project (teamCenter − anchor) onto `forward`)
        {
            Vector3 toTeam = teamCenter - anchor;
            toTeam.y = 0f;
            // When the team centre sits within 0.01 units of the anchor, its direction is too
            // unreliable to flip on, so forward is kept.
            if (toTeam.sqrMagnitude > 1e-4f && Vector3.Dot(toTeam, forward) < 0f)
                forward = -forward;
        }
        
        // 6. Build out our four corners of the box:
        Vector3 eyeCenter   = anchor + forward * offset;

        // front‐of‐eyeline at height=0, width spanning ± width/2 along ‘perp’
        float halfWidth    = width * 0.5f;
        topLeft     = eyeCenter   - perp * halfWidth;
        topRight    = eyeCenter   + perp * halfWidth;

        // push out “down the lane” by your `height` parameter
        bottomLeft  = topLeft  + forward * height;
        bottomRight = topRight + forward * height;
    }

    // Flat XZ version
    private Vector3 GetAnchorOnPathNear(Vector3 worldPos, out Vector3 tangent)
    {
        worldPos = FlattenXZ(worldPos);

        if (!_hasPath)
        {
            // Without a path the query point is its own anchor and the tangent is the hint, or +Z
            // if there is none.
            tangent = SafeDir(LaneForwardHint != Vector3.zero ? LaneForwardHint : Vector3.forward, Vector3.forward);
            return worldPos;
        }

        int bestSeg = 0;
        float best = float.MaxValue;
        var bestPoint = _lanePath[0];

        for (int i = 0; i < _lanePath.Length - 1; i++)
        {
            var A = _lanePath[i];
            var AB = _lanePath[i + 1] - A;
            // Epsilon guards against duplicate path points, which would give a zero-length segment
            // and divide by zero.
            float denom = Mathf.Max(AB.sqrMagnitude, Epsilon);
            // t is clamped to 0..1 so the nearest point stays on the segment rather than on its
            // infinite line.
            float t = Mathf.Clamp01(Vector3.Dot(worldPos - A, AB) / denom);
            var m = A + AB * t;

            float d2 = (worldPos - m).sqrMagnitude;
            if (d2 < best)
            {
                best = d2;
                bestSeg = i;
                bestPoint = m;
            }
        }

        var segTangent = _lanePath[bestSeg + 1] - _lanePath[bestSeg];
        tangent = SafeDir(segTangent, LaneForwardHint != Vector3.zero ? LaneForwardHint : Vector3.forward);
        // Segment tangents are turned to agree with the hint so all path segments report the same
        // travel direction.
        if (LaneForwardHint != Vector3.zero && Vector3.Dot(tangent, LaneForwardHint) < 0f)
            tangent = -tangent;

        return bestPoint; // already on XZ because we used FlattenXZ above
    }

    // ===== Internals =============================================================

    void ReloadMinions()
    {
        _enemyMinions.Clear();
        _allyMinions.Clear();

        // Fallback only; event path is preferred
        foreach (var go in GameObject.FindGameObjectsWithTag("Enemies"))
            if (go != null && go.TryGetComponent(out MinionController mc) && !_enemyMinions.Contains(mc)) _enemyMinions.Add(mc);

        foreach (var go in GameObject.FindGameObjectsWithTag("Allies"))
            if (go != null && go.TryGetComponent(out MinionController mc) && !_allyMinions.Contains(mc)) _allyMinions.Add(mc);

        PruneNulls(_enemyMinions);
        PruneNulls(_allyMinions);
    }

    private void TryReloadMinions()
    {
        if(_shouldReloadMinionsList) ReloadMinions();
    }
    
    static void PruneNulls(List<MinionController> list)
    {
        for (int i = list.Count - 1; i >= 0; i--)
            if (list[i] == null) list.RemoveAt(i);
    }

    // Helper: return a sample from a percentile within a sorted list (0..1)
    static float Percentile(IList<float> sortedAscending, float p01to99)
    {
        if (sortedAscending == null || sortedAscending.Count == 0) return 0f;
        // With 5 samples and p = 0.9, the position is 3.6, giving a lerp of 60% from index 3 to
        // index 4.
        float p = Mathf.Clamp01(p01to99) * (sortedAscending.Count - 1);
        int lo = Mathf.FloorToInt(p);
        int hi = Mathf.Min(lo + 1, sortedAscending.Count - 1);
        float t = p - lo;
        return Mathf.Lerp(sortedAscending[lo], sortedAscending[hi], t);
    }

    private const float Epsilon = 1e-6f;

    private static Vector3 SafeDir(Vector3 v, Vector3 fallback)
    {
        // A zero or non-finite vector can't be normalized meaningfully, so the fallback is
        // returned normalized instead.
        return (!IsFinite(v) || v.sqrMagnitude < Epsilon) ? fallback.normalized : v.normalized;
    }
    
    private static bool IsFinite(Vector3 v) =>
        IsFinite(v.x) && IsFinite(v.y) && IsFinite(v.z);

    private static bool IsFinite(float f) =>
        !float.IsNaN(f) && !float.IsInfinity(f);
    
    private static Vector3 FlattenXZ(Vector3 v) => new Vector3(v.x, 0f, v.z);

    private static Vector3 RotateTowardsY(Vector3 from, Vector3 to, float maxDegrees)
    {
        Vector3 f = SafeDir(FlattenXZ(from), Vector3.forward);
        Vector3 t = SafeDir(FlattenXZ(to),   Vector3.forward);
        // The signed angle about +Y keeps turn direction, so the clamp limits either way without
        // flipping side.
        float angle = Vector3.SignedAngle(f, t, Vector3.up);
        angle = Mathf.Clamp(angle, -maxDegrees, maxDegrees);
        var rot = Quaternion.AngleAxis(angle, Vector3.up);
        return SafeDir(rot * f, Vector3.forward);
    }

    private static Vector3 ClampAroundY(Vector3 centerDir, Vector3 candidate, float maxDegreesFromCenter)
    {
        Vector3 c = SafeDir(FlattenXZ(centerDir), Vector3.forward);
        Vector3 v = SafeDir(FlattenXZ(candidate), Vector3.forward);
        float a = Vector3.SignedAngle(c, v, Vector3.up);
        a = Mathf.Clamp(a, -maxDegreesFromCenter, maxDegreesFromCenter);
        var rot = Quaternion.AngleAxis(a, Vector3.up);
        // The clamped result is rebuilt from the centre direction, so its y is always 0.
        return SafeDir(rot * c, Vector3.forward);
    }
}
