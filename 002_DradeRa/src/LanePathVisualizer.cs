/*
 * Draws a lane's full path as small green spheres in the scene view. When distanceFromCenter is
 * above 1, it also draws the nodes around the path's center as larger blue spheres.
 */
using UnityEngine;

public class LanePathVisualizer : MonoBehaviour
{
    [Tooltip("Lane you want to visualize")]
    public Lane lane;

    [Tooltip("How many nodes from the center you want to visualize (they will appear in blue)")]
    public int distanceFromCenter;

    private Vector3[] _lanePath;
    private Vector3[] _distanceFromCenterPath;

    private void Start()
    {
        // The path is built in Start, which runs only in play mode, so nothing is drawn while
        // editing until play has started.
        _lanePath = LanePathUtils.GetPathCompleteTerrain(lane);
    }

    private void OnDrawGizmos()
    {
        if (_lanePath == null || _lanePath.Length == 0)
        {
            return;
        }

        // The range is worked out again on every gizmo pass, so inspector edits show at once.
        // Values of 0 or 1 draw no blue nodes.
        if (distanceFromCenter > 1)
        {
            _distanceFromCenterPath = LanePathUtils.GetPathRangeArroundCenter(_lanePath, distanceFromCenter);
        }
        else
        {
            _distanceFromCenterPath = null;
        }

        Gizmos.color = Color.green;
        foreach (var nodePosition in _lanePath)
        {
            Gizmos.DrawSphere(nodePosition, 0.3f);
        }

        if (_distanceFromCenterPath == null || _distanceFromCenterPath.Length == 0)
        {
            return;
        }

        Gizmos.color = Color.blue;
        foreach (var nodePosition in _distanceFromCenterPath)
        {
            Gizmos.DrawSphere(nodePosition, 1f);
        }
    }
}
