/*
 * Answers map-size questions from the EnvironmentBoundsCalculator rectangle. The global range is
 * that rectangle's diagonal, and the exit distance is how far an XZ ray travels before leaving it,
 * found with a slab test per axis. Without the calculator or its rect, both use the converted
 * fallback constant.
 */
using UnityEngine;

public static class MapLimits
{
    // Used when no EnvironmentBoundsCalculator is available to measure the map.
    private static readonly float FALLBACK_GLOBAL_RANGE = EasingUtil.EspaceLolToUni(22627f);

    /// <summary>
    /// Gets the diagonal length of the full map bounds, or a fallback range when the bounds are unavailable.
    /// </summary>
    /// <returns>The magnitude of the full map rectangle.</returns>
    public static float GetGlobalRange()
    {
        if (!TryGetFullMapRect(out var rect))
        {
            return FALLBACK_GLOBAL_RANGE;
        }
        // size.magnitude is the diagonal, so a 30 by 40 map gives 50.
        return rect.size.magnitude;
    }

    public static bool TryGetExitDistance(Vector3 origin, Vector3 direction, out float distance)
    {
        if (!TryGetFullMapRect(out var rect))
        {
            distance = FALLBACK_GLOBAL_RANGE;
            // Returning false tells the caller that distance is only the fallback, not a measured
            // exit.
            return false;
        }

        var directionXZ = direction.normalized;
        var direcion2D = new Vector2(directionXZ.x, directionXZ.z);

        // A vertical direction or a ray that misses the rect gives 0, yet still returns true
        // because the rect itself was found.
        if (direcion2D.sqrMagnitude <= Mathf.Epsilon || !TryGetRayExit(rect, new Vector2(origin.x, origin.z), direcion2D, out distance))
        {
            distance = 0f;
        }

        return true;
    }

    private static bool TryGetFullMapRect(out Rect map)
    {
        map = default;
        var calculator = EnvironmentBoundsCalculator.Instance;
        return calculator != null && calculator.TryGetFullMapRect(out map);
    }

    private static bool TryGetRayExit(Rect rect, Vector2 origin, Vector2 direction, out float exit)
    {
        var enter = 0f;
        exit = float.PositiveInfinity;

        // enter starts at 0 so only the part ahead of origin counts. For origin (0,0) moving +X in
        // a rect from -10 to 10 on both axes, X clips exit to 10, Z leaves it unchanged, and 10 is
        // returned.
        return ClipAxis(origin.x, direction.x, rect.xMin, rect.xMax, ref enter, ref exit)
            && ClipAxis(origin.y, direction.y, rect.yMin, rect.yMax, ref enter, ref exit);
    }

    private static bool ClipAxis(float origin, float direction, float min, float max, ref float enter, ref float exit)
    {
        // A ray parallel to this axis never crosses its boundaries, so it stays inside only if
        // origin already lies between them.
        if (Mathf.Approximately(direction, 0))
        {
            return origin >= min && origin <= max;
        }

        var firstBoundary = (min - origin) / direction;
        var secondBoundary = (max - origin) / direction;
        enter = Mathf.Max(enter, Mathf.Min(firstBoundary, secondBoundary));
        exit = Mathf.Min(exit, Mathf.Max(firstBoundary, secondBoundary));
        // An empty interval means the ray misses the rect, or the rect lies behind the origin.
        return enter <= exit;
    }
}
