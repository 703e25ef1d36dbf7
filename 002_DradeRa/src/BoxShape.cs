/*
 * Describes a rectangular area whose width and depth are stored serialized and passed through
 * EasingUtil.EspaceLolToUni on every read, and whose depth can be replaced by the base class's
 * forward-extent override. Overlap, the gizmo and the visual scale all use the same Width, Depth
 * and anchor, so the physics box and the drawn box share one centre and size.
 */
using UnityEngine;

/// <summary>
/// Rectangle in front of the caster.
/// </summary>
[System.Serializable]
public class BoxShape : AOEPawnShape
{
    [SerializeField] private float _width;
    [SerializeField] private float _depth;
    [SerializeField] private ShapeAnchor _anchor;

    public float Width => EasingUtil.EspaceLolToUni(_width);
    public float Depth => ResolveForwardExtent(EasingUtil.EspaceLolToUni(_depth));
    public ShapeAnchor Anchor => _anchor;

    public BoxShape()
    {
    }

    public BoxShape(float widthInLolUnits, float depthInLolUnits, ShapeAnchor anchor)
    {
        _width = widthInLolUnits;
        _depth = depthInLolUnits;
        _anchor = anchor;
    }

    public override Collider[] Overlap(Transform pawn)
    {
        // Width and Depth are full sizes, so they are halved for OverlapBox.
        var halfExtents = new Vector3(Width / 2, VERTICAL_HALF_EXTENT, Depth / 2);
        return Physics.OverlapBox(pawn.TransformPoint(GetLocalCenter()), halfExtents, pawn.rotation);
    }

    public override float GetLateralExtent()
    {
        return Width;
    }

    public override float GetForwardExtent()
    {
        return Depth;
    }

    public override float GetHitRadius()
    {
        return Width;
    }

    public override Vector3 GetVisualScale(Vector3 visualObjectLocalScale, Vector3 offset)
    {
        // Only z is stretched; a z scale of 1 with Depth 6 and offset z 1 becomes 5.
        return new Vector3(visualObjectLocalScale.x, visualObjectLocalScale.y,
            visualObjectLocalScale.z * Depth - offset.z);
    }

    public override void DrawGizmo(Transform pawn)
    {
        var previousMatrix = Gizmos.matrix;
        Gizmos.color = Color.magenta;
        Gizmos.matrix = pawn.localToWorldMatrix;
        Gizmos.DrawWireCube(GetLocalCenter(), new Vector3(Width, VERTICAL_HALF_EXTENT * 2f, Depth));
        Gizmos.matrix = previousMatrix;
    }

    private Vector3 GetLocalCenter()
    {
        // Any anchor other than Center moves the box forward by half its depth, so its back edge
        // sits on the pawn.
        return new Vector3(0f, 0f, _anchor == ShapeAnchor.Center
            ? 0f
            : Depth / 2);
    }
}
