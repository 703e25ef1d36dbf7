/*
 * Describes a plus-shaped area made of two identical boxes centred on the pawn, the second turned
 * 90 degrees about the vertical axis. Arm length, which the forward-extent override can replace,
 * and arm width are read through EasingUtil.EspaceLolToUni each time.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Four arms around the caster.
/// </summary>
[System.Serializable]
public class CrossShape : AOEPawnShape
{
    [SerializeField, Tooltip("Reach of each of the four arms, measured from the centre")] private float _armLength;
    [SerializeField] private float _armWidth;

    public float ArmLength => ResolveForwardExtent(EasingUtil.EspaceLolToUni(_armLength));
    public float ArmWidth => EasingUtil.EspaceLolToUni(_armWidth);

    public CrossShape()
    {
    }

    public CrossShape(float armLengthInLolUnits, float armWidthInLolUnits)
    {
        _armLength = armLengthInLolUnits;
        _armWidth = armWidthInLolUnits;
    }

    public override Collider[] Overlap(Transform pawn)
    {
        var horizontalHits = Physics.OverlapBox(pawn.position, GetHalfExtents(), pawn.rotation);
        var verticalHits = Physics.OverlapBox(pawn.position, GetHalfExtents(), pawn.rotation * Quaternion.Euler(0f, 90f, 0f));

        // Union drops colliders found by both boxes, such as those at the centre, so each appears
        // once.
        return horizontalHits.Union(verticalHits).ToArray();
    }

    public override float GetLateralExtent()
    {
        return ArmLength * 2f;
    }

    public override float GetForwardExtent()
    {
        return ArmLength;
    }

    public override float GetHitRadius()
    {
        return ArmLength * 2f;
    }

    public override Vector3 GetVisualScale(Vector3 visualObjectLocalScale, Vector3 offset)
    {
        return new Vector3(visualObjectLocalScale.x * ArmLength, visualObjectLocalScale.y,
            visualObjectLocalScale.z * ArmLength);
    }

    public override void DrawGizmo(Transform pawn)
    {
        var previousMatrix = Gizmos.matrix;
        Gizmos.color = Color.magenta;
        Gizmos.matrix = pawn.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, GetHalfExtents() * 2);
        // This cube is drawn already turned, matching the second overlap box: full length along
        // local x, arm width along z.
        Gizmos.DrawWireCube(Vector3.zero, new Vector3(ArmLength * 2f, VERTICAL_HALF_EXTENT * 2f, ArmWidth));
        Gizmos.matrix = previousMatrix;
    }

    private Vector3 GetHalfExtents()
    {
        // Arm length is a half extent, so each box reaches ArmLength on both sides; ArmLength 4
        // and ArmWidth 1 give a 1 by 8 box.
        return new Vector3(ArmWidth / 2, VERTICAL_HALF_EXTENT, ArmLength);
    }
}
