using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hit detection for every area: asks whatever shape the caster's pawn carries.
/// </summary>
public class ShapeCollisionDetection : MonoBehaviour, ICollisionDetection
{
    /// <summary>
    /// Objects whose scale is fitted to the area's shape.
    /// </summary>
    [SerializeField] private List<GameObject> _objectsToScale = new();

    /// <summary>
    /// Shared empty result, so no new array is made on every query while there is no shape.
    /// </summary>
    private static readonly Collider[] NO_COLLIDERS = new Collider[0];

    private AOEPawnShape _shape;

    /// <summary>
    /// How far the area reaches forward, in Unity units. Zero when the pawn carries no shape.
    /// </summary>
    public float ForwardExtent => _shape?.GetForwardExtent() ?? 0f;

    public void AdjustScale(CasteablePawnData casteablePawnData, Vector3 offset)
    {
        // The data's range, when positive, overrides the shape's forward extent on a copy, leaving
        // the shared definition untouched.
        _shape = AOEPawnShape.Resolve(casteablePawnData.CasteablePawn, casteablePawnData.range);
        if (_shape == null)
        {
            Debug.LogError($">>>{name}: {casteablePawnData.CasteablePawn} is not an AoEPawnDefinition with a shape, so the area has no size.");
            return;
        }

        foreach (var objectToScale in _objectsToScale)
        {
            var objectTransform = objectToScale.transform;
            // This multiplies the current scale, so calling AdjustScale twice compounds the
            // scaling.
            objectTransform.localScale = _shape.GetVisualScale(objectTransform.localScale, offset);
        }
    }

    public Collider[] CalculateCollisions()
    {
        if (_shape == null)
        {
            return NO_COLLIDERS;
        }

        return _shape.Overlap(transform);
    }

    private void OnDrawGizmos()
    {
        _shape?.DrawGizmo(transform);
    }
}
