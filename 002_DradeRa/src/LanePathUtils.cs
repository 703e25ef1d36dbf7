/*
 * Holds fixed waypoint paths for three lanes on a square map spanning -100 to 100 on X and Z, all
 * starting at (-100, 0, -100) and ending at (100, 0, 100). Two helpers cut a window of a given
 * length out of a path, either around its middle or around the point nearest a position. Named
 * lane positions are read from a resource container that the static constructor loads once into a
 * shared list used by every lookup. Starting positions and rotations for a champion are derived
 * from a base position by side and lane.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LanePathUtils 
{
    static LanePathUtils()
    {
        // Runs once, before the first use of any member of this class, so every lookup reads this
        // one list.
        _relevantPositionsList = ResourcesFactory.Get<RelevantPositionsContainerSO>("RelevantPositionsContainer").positionsList;
    }

    static List<RelevantPositionData> _relevantPositionsList;

    #region PATHS
    /// <summary>
    /// Each lane method builds a new array on every call, so a caller can change the returned path
    /// without affecting others. An undefined lane logs an error and returns null.
    /// </summary>
    public static Vector3[] GetPathCompleteTerrain(Lane lane)
    {
        Vector3[] pathVector3 = null;
        switch (lane)
        {
            case Lane.Top:
                pathVector3 = PathTopLane();
                break;
            case Lane.Mid:
                pathVector3 = PathMidLane();
                break;
            case Lane.Bot:
                pathVector3 = PathBotLane();
                break;
            default:
                Debug.LogError(">>> Undefined lane.");
                break;
        }

        return pathVector3;
    }

    public static Vector3[] PathBotLane()
    {
        // Runs along z = -100 from x = -100 to 50, bends through a rounded corner near (100,
        // -100), then climbs along x = 100 to z = 100.
        Vector3[] pathVector3 = new Vector3[]
        {
            new Vector3(-100f, 0, -100f), new Vector3(-90f, 0, -100f), new Vector3(-80f, 0, -100f),
            new Vector3(-70f, 0, -100f), new Vector3(-60f, 0, -100f), new Vector3(-50f, 0, -100f),
            new Vector3(-40f, 0, -100f), new Vector3(-30f, 0, -100f), new Vector3(-20f, 0, -100f),
            new Vector3(-10f, 0, -100f), new Vector3(0f, 0, -100f), new Vector3(10f, 0, -100f),
            new Vector3(20f, 0, -100f), new Vector3(30f, 0, -100f), new Vector3(40f, 0, -100f),
            new Vector3(50f, 0, -100f), new Vector3(61.1f, 0, -98.75f), new Vector3(71.7f, 0, -95.05f),
            new Vector3(81.15f, 0, -89.1f), new Vector3(89.1f, 0, -81.15f), new Vector3(95.05f, 0, -71.7f),
            new Vector3(98.75f, 0, -61.1f), new Vector3(100f, 0, -50f), new Vector3(100f, 0, -40f),
            new Vector3(100f, 0, -30f), new Vector3(100f, 0, -20f), new Vector3(100f, 0, -10f),
            new Vector3(100f, 0, 0f), new Vector3(100f, 0, 10f), new Vector3(100f, 0, 20f),
            new Vector3(100f, 0, 30f), new Vector3(100f, 0, 40f), new Vector3(100f, 0, 50f),
            new Vector3(100f, 0, 60f), new Vector3(100f, 0, 70f), new Vector3(100f, 0, 80f),
            new Vector3(100f, 0, 90f), new Vector3(100f, 0, 100f)
        };

        return pathVector3;
    }
    public static Vector3[] PathMidLane()
    {
        // Runs diagonally from corner to corner, with points near but not exactly on the line x =
        // z.
        Vector3[] pathVector3 = new Vector3[]
        {
            new Vector3(-100f, 0f, -100f), new Vector3(-92.5f, 0f, -92.5f), new Vector3(-85f, 0f, -85f),
            new Vector3(-75.31f, 0f, -74.69f), new Vector3(-65.49f, 0f, -64.51f), new Vector3(-55.64f, 0f, -54.36f),
            new Vector3(-45.92f, 0f, -44.08f), new Vector3(-35.67f, 0f, -34.33f), new Vector3(-25.29f, 0f, -24.71f),
            new Vector3(-15f, 0f, -15f), new Vector3(-4.93f, 0f, -5.07f), new Vector3(4.93f, 0f, 5.07f),
            new Vector3(15f, 0f, 15f), new Vector3(25.29f, 0f, 24.71f), new Vector3(35.67f, 0f, 34.33f),
            new Vector3(45.92f, 0f, 44.08f), new Vector3(55.64f, 0f, 54.36f), new Vector3(65.49f, 0f, 64.51f),
            new Vector3(75.31f, 0f, 74.69f), new Vector3(85f, 0f, 85f), new Vector3(92.5f, 0f, 92.5f),
            new Vector3(100f, 0f, 100f)
        };

        return pathVector3;
    }
    public static Vector3[] PathTopLane()
    {
        // Mirrors the bottom lane: it climbs along x = -100 to z = 50, rounds the corner near
        // (-100, 100), then runs along z = 100 to x = 100.
        Vector3[] pathVector3 = new Vector3[]
        {
            new Vector3(-100f, 0f, -100f), new Vector3(-100f, 0f, -90f), new Vector3(-100f, 0f, -80f),
            new Vector3(-100f, 0f, -70f), new Vector3(-100f, 0f, -60f), new Vector3(-100f, 0f, -50f),
            new Vector3(-100f, 0f, -40f), new Vector3(-100f, 0f, -30f), new Vector3(-100f, 0f, -20f),
            new Vector3(-100f, 0f, -10f), new Vector3(-100f, 0f, 0f), new Vector3(-100f, 0f, 10f),
            new Vector3(-100f, 0f, 20f), new Vector3(-100f, 0f, 30f), new Vector3(-100f, 0f, 40f),
            new Vector3(-100f, 0f, 50f), new Vector3(-98.75f, 0, 61.1f), new Vector3(-95.05f, 0, 71.7f),
            new Vector3(-89.1f, 0, 81.15f), new Vector3(-81.15f, 0, 89.1f), new Vector3(-71.7f, 0, 95.05f),
            new Vector3(-61.1f, 0, 98.75f), new Vector3(-50f, 0, 100f), new Vector3(-40f, 0, 100f),
            new Vector3(-30f, 0, 100f), new Vector3(-20f, 0, 100f), new Vector3(-10f, 0, 100f),
            new Vector3(0f, 0, 100f), new Vector3(10f, 0, 100f), new Vector3(20f, 0, 100f),
            new Vector3(30f, 0, 100f), new Vector3(40f, 0, 100f), new Vector3(50f, 0, 100f),
            new Vector3(60f, 0, 100f), new Vector3(70f, 0, 100f), new Vector3(80f, 0, 100f),
            new Vector3(90f, 0, 100f), new Vector3(100f, 0, 100f)
        };

        return pathVector3;
    }


    /// <summary>
    /// A null path or a length greater than the path returns null after logging. Example: the
    /// 22-point mid lane with length 6 gives start 11 - 3 = 8, so indices 8 to 13 are copied.
    /// </summary>
    public static Vector3[] GetPathRangeArroundCenter(Vector3[] path, int length)
    {
        int pathLength = path?.Length ?? 0;
        if (path == null || length > pathLength)
        {
            Debug.LogError(">>> Empty path or invalid length");
            return null;
        }

        Vector3[] range = new Vector3[length];

        int start = (pathLength / 2) - (length / 2);
        System.Array.Copy(path, start, range, 0, length);

        return range;
    }
    /// <summary>
    /// The nearest point is found by walking from index 0 while the distance keeps shrinking, so it
    /// is the first local minimum along the path rather than the result of a search over every
    /// point.
    /// </summary>
    public static Vector3[] GetPathRangeArroundPosition(Vector3[] path, Vector3 centerPosition, int length)
    {
        int pathLength = path?.Length ?? 0;
        if (path == null || length > pathLength)
        {
            Debug.LogError(">>> Empty path or invalid length");
            return null;
        }

        Vector3[] range = new Vector3[length];

        // Get the closest position to the position
        int centerPointIdx = 0;
        // Squared distances keep the same order as true distances without a square root.
        float closestDistance = (path[0] - centerPosition).sqrMagnitude;
        // Starting at MaxValue makes the loop run at least once whenever the path has two or more
        // points.
        float auxDistance = float.MaxValue;
        // The loop exits one step past the closest point, so centerPointIdx ends on the first
        // point whose distance grew. If the distance keeps falling to the last point, the index
        // stops on the last point.
        while(centerPointIdx < pathLength - 1 && auxDistance > closestDistance)
        {
            auxDistance = closestDistance;
            closestDistance = (path[++centerPointIdx] - centerPosition).sqrMagnitude;
        }

        // get the range arround the center
        int start = centerPointIdx - (length / 2);
        // Near either end of the path, start is clamped so the range stays inside the array.
        start = Mathf.Clamp(start, 0, pathLength - length);
        // Example with 22 points and length 10: a nearest index of 3 gives start -2, which is
        // clamped to 0, so indices 0 to 9 are copied. A nearest index of 20 gives start 15, which
        // is clamped to 12.
        System.Array.Copy(path, start, range, 0, length);

        return range;
    }
    #endregion PATH

    #region RELEVANT POSITIONS
    public static Vector3 GetRelevantPositionInLane(RelevantLanePosition relevantPos, Lane lane, MapSide side = MapSide.None)
    {
        // An entry matches only when lane, position name and side all match. The default side of
        // None selects entries that are not tied to a side.
        return _relevantPositionsList
            .FirstOrDefault(pos => pos.lane == lane && pos.name == relevantPos && pos.mapSide == side)
            .position;
    }

    /// <summary>
    /// Returns the direction to the next Lane Turret positioned on the "mapSide" 
    /// The direction represent the orientation to the new position in 3D space
    /// </summary>
    public static Vector3 GetLaneDirection(Lane lane, MapSide side)
    {
        Vector3 pos1 = GetRelevantPositionInLane(RelevantLanePosition.Tier1Turret, lane, side);
        Vector3 pos2 = GetRelevantPositionInLane(RelevantLanePosition.Tier2Turret, lane, side);

        // Subtracting the tier 2 position from the tier 1 position gives a vector from the second
        // turret toward the first. If both positions are equal, Unity's normalized returns a zero
        // vector.
        Vector3 direction = pos1 - pos2;

        return direction.normalized;
    }
    #endregion RELEVANT POSITIONS

    #region INITIAL POSITION
    /// <summary>
    /// Both results are written through ref, and rotation is a set of Euler angles in degrees. Blue
    /// faces 90 degrees around Y, except on the top lane, where it faces 0. Any other side, None
    /// included, faces 270 degrees, except on the bottom lane, where it faces 180. The mid offset
    /// is the same for both sides.
    /// </summary>
    public static void GetInitialPositionAndRotation(
        ref Vector3 championPosition, ref Vector3 championRotation,
        Vector3 initialPosition, MapSide side, Lane lane)
    {
        if (side == MapSide.Blue)
        {
            championRotation = new Vector3(0, 90, 0);
            switch (lane)
            {
                case Lane.Top:
                    championPosition = initialPosition + new Vector3(5f, 0f, 0);
                    championRotation = new Vector3(0,0,0);
                    break;
                case Lane.Bot:
                    championPosition = initialPosition - new Vector3(0f, 0f, 5f);
                    break;
                default: // Mid Lane
                    championPosition = initialPosition + new Vector3(-3f, 0f, 3f);
                    break;
            }
        }
        else
        {
            championRotation = new Vector3(0, 270, 0);
            switch (lane)
            {
                case Lane.Top:
                    championPosition = initialPosition - new Vector3(0f, 0f, 5f);
                    break;
                case Lane.Bot:
                    championPosition = initialPosition + new Vector3(5f, 0f, 0f);
                    championRotation = new Vector3(0, 180, 0);
                    break;
                default: // Mid Lane
                    championPosition = initialPosition + new Vector3(-3f, 0f, 3f);
                    break;
            }
        }
    }
    #endregion INITIAL POSITION
}
