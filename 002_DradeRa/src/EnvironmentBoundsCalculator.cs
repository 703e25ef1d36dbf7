/*
 * Measures the map's footprint on the XZ plane from every mesh under the assigned not-walkable
 * root, inactive ones included, and keeps the rectangle once a measurement succeeds. Other code
 * reaches the component through the static Instance set in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnvironmentBoundsCalculator : MonoBehaviour
{
    public static EnvironmentBoundsCalculator Instance;

    [SerializeField]
    private GameObject _fullMapNotWalkable;

    private Rect? _fullMapRect;

    private void Awake()
    {
        Instance = this;
    }

    public bool TryGetFullMapRect(out Rect map)
    {
        // Only a non-null result is cached, so when the root or its meshes are missing, the
        // measurement is retried on every call.
        _fullMapRect ??= MeasureFullMap();
        map = _fullMapRect.GetValueOrDefault();
        return _fullMapRect.HasValue;
    }

    private Rect? MeasureFullMap()
    {
        if (_fullMapNotWalkable == null)
        {
            return null;
        }

        var corners = _fullMapNotWalkable.GetComponentsInChildren<MeshFilter>(true)
            .Where(meshFilter => meshFilter.sharedMesh != null)
            .SelectMany(meshFilter => GetWorldCorners(meshFilter.sharedMesh.bounds, meshFilter.transform.localToWorldMatrix))
            .ToArray();

        if (corners.Length == 0)
        {
            return null;
        }

        // Rect x is world X and Rect y is world Z; corners spanning X -10..10 and Z -5..5 give a
        // 20 by 10 rect.
        return Rect.MinMaxRect(corners.Min(c => c.x), corners.Min(c => c.z), corners.Max(c => c.x), corners.Max(c => c.z));
    }

    private static IEnumerable<Vector3> GetWorldCorners(Bounds bounds, Matrix4x4 localToWorld)
    {
        // Bits 0, 1 and 2 of i pick min or max for X, Y and Z, so the eight values cover every box
        // corner. Transforming all corners, not just min and max, keeps rotated meshes fully
        // covered.
        for (var i = 0; i < 8; i++)
        {
            var corner = new Vector3(
                (i & 1) == 0 ? bounds.min.x : bounds.max.x,
                (i & 2) == 0 ? bounds.min.y : bounds.max.y,
                (i & 4) == 0 ? bounds.min.z : bounds.max.z);
            yield return localToWorld.MultiplyPoint3x4(corner);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (!TryGetFullMapRect(out var rect))
        {
            return;
        }

        Gizmos.color = Color.magenta;
        // Draws the flat rect at height 0, mapping its y back onto world Z.
        Gizmos.DrawWireCube(new Vector3(rect.center.x, 0, rect.center.y), new Vector3(rect.width, 0, rect.height));
    }
}
