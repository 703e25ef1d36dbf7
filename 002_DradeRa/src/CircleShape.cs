/*
 * Describes a circle around the pawn whose radius comes from the serialized value through
 * EasingUtil.EspaceLolToUni, or from the forward-extent override when one is set.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Point-blank circle around the caster.
/// </summary>
[System.Serializable]
public class CircleShape : AOEPawnShape
{
    [SerializeField] private float _radius;

    public float Radius => ResolveForwardExtent(EasingUtil.EspaceLolToUni(_radius));

    public CircleShape()
    {
    }

    public CircleShape(float radiusInLolUnits)
    {
        _radius = radiusInLolUnits;
    }

    public override Collider[] Overlap(Transform pawn)
    {
        // Only colliders whose position lies within the radius count.
        return Physics.OverlapSphere(pawn.position, Radius)
            .Where(collider => Vector3.Distance(collider.transform.position, pawn.position) <= Radius)
            .ToArray();
    }

    public override float GetLateralExtent()
    {
        // Lateral extent and hit radius both report the diameter, while the forward extent is the
        // radius itself.
        return Radius * 2f;
    }

    public override float GetForwardExtent()
    {
        return Radius;
    }

    public override float GetHitRadius()
    {
        return Radius * 2f;
    }

    public override Vector3 GetVisualScale(Vector3 visualObjectLocalScale, Vector3 offset)
    {
        // x and z are multiplied by the radius, not the diameter, and y is left as authored.
        return new Vector3(visualObjectLocalScale.x * Radius, visualObjectLocalScale.y,
            visualObjectLocalScale.z * Radius);
    }

    public override void DrawGizmo(Transform pawn)
    {
        Gizmos.DrawWireSphere(pawn.position, Radius);
    }
}
