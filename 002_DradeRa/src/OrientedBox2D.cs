using UnityEngine;

// 2D geometry helpers for an oriented bounding box in the XZ plane (world X/Z of a
// unit). Local-axis math throughout: WorldToLocalXZ maps a world point into this box's
// space, undoing Center+Rotation; the rest work directly on that local extents.
public class OrientedBox2D
{
    public Vector2 Center;
    public Vector2 HalfExtents;
    public float Rotation; // yaw in degrees, matches UnityEngine.Transform.eulerAngles.y

    // Inclusive containment: a point exactly on an edge counts as inside.
    public bool Contains(Vector3 worldPoint)
    {
        var local = WorldToLocalXZ(worldPoint);
        // HalfExtents.y is the half-size along local Z.
        return Mathf.Abs(local.x) <= HalfExtents.x && Mathf.Abs(local.y) <= HalfExtents.y;
    }

    // Distance from worldPoint to this box's boundary: outside, the standard box-SDF distance
    // to the box; inside, the distance to the nearest face (how far the point would have to
    // travel, straight out, before leaving). Both are non-negative.
    public float DistanceToEdge(Vector3 worldPoint)
    {
        var local = WorldToLocalXZ(worldPoint);
        var q = new Vector2(Mathf.Abs(local.x), Mathf.Abs(local.y)) - HalfExtents;
        var outward = Vector2.Max(q, Vector2.zero).magnitude;
        // Distance to the nearer face pair, e.g. half-extents (2, 1) with local point (0.5, 0.2)
        // gives min(1.5, 0.8) = 0.8.
        var inward = Mathf.Min(HalfExtents.x - Mathf.Abs(local.x), HalfExtents.y - Mathf.Abs(local.y));
        var inside = Mathf.Abs(local.x) <= HalfExtents.x && Mathf.Abs(local.y) <= HalfExtents.y;
        return inside ? inward : outward;
    }

    // World-space closest point on the rectangle's boundary (Y is just carried through
    // unchanged). Surface-clamp rather than just projecting when the point is already inside.
    public Vector3 ClosestPointOnEdge(Vector3 worldPoint)
    {
        var local = WorldToLocalXZ(worldPoint);
        var clamped = new Vector2(
            Mathf.Clamp(local.x, -HalfExtents.x, HalfExtents.x),
            Mathf.Clamp(local.y, -HalfExtents.y, HalfExtents.y));

        // A given clamped point inside the rectangle still has to be *nudged* onto the
        // nearest face: clamping alone is a no-op for an interior point.
        if (Mathf.Abs(local.x) < HalfExtents.x && Mathf.Abs(local.y) < HalfExtents.y)
        {
            var distToVerticalFace = HalfExtents.x - Mathf.Abs(local.x);
            var distToHorizontalFace = HalfExtents.y - Mathf.Abs(local.y);
            // Ties move onto the Z face.
            if (distToVerticalFace < distToHorizontalFace)
            {
                // Mathf.Sign returns 1 for 0, so a point on the centre line moves to the positive
                // face.
                clamped.x = Mathf.Sign(local.x) * HalfExtents.x;
            }
            else
            {
                clamped.y = Mathf.Sign(local.y) * HalfExtents.y;
            }
        }

        // No Y to worry about: the rectangle lies in the XZ plane, so a world-space point on
        // its boundary shares the caller's own height unchanged.
        var world = LocalToWorldXZ(clamped);
        return new Vector3(world.x, worldPoint.y, world.y);
    }

    // Undoes Center/Rotation so the box becomes axis-aligned in local space: translate by
    // -Center, then rotate by -Rotation; standard 2D rotation:
    //   x' = cos * x - sin * z
    //   z' = sin * x + cos * z
    private Vector2 WorldToLocalXZ(Vector3 worldPoint)
    {
        var dx = worldPoint.x - Center.x;
        var dz = worldPoint.z - Center.y;
        // Y of a Vector2 stands for world Z throughout, e.g. Center.y is a Z coordinate.
        var radians = -Rotation * Mathf.Deg2Rad;
        var cos = Mathf.Cos(radians);
        var sin = Mathf.Sin(radians);
        var localX = cos * dx - sin * dz;
        var localZ = sin * dx + cos * dz;
        return new Vector2(localX, localZ);
    }

    // Exact inverse of WorldToLocalXZ: rotate by +Rotation, undo the -Center translation.
    private Vector2 LocalToWorldXZ(Vector2 local)
    {
        var radians = Rotation * Mathf.Deg2Rad;
        var cos = Mathf.Cos(radians);
        var sin = Mathf.Sin(radians);
        var worldX = cos * local.x - sin * local.y + Center.x;
        var worldZ = sin * local.x + cos * local.y + Center.y;
        return new Vector2(worldX, worldZ);
    }
}
