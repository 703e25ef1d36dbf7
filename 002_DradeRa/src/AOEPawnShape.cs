using UnityEngine;

/// <summary>
/// The footprint an <see cref="AoEPawnDefinition"/> gives its area: what gets overlapped, how big it is,
/// and what gets drawn in the editor. It is serialized data on the definition rather than a MonoBehaviour.
/// </summary>
[System.Serializable]
public abstract class AOEPawnShape
{
    /// <summary>
    /// Not serialized, so every deserialized shape starts with no override; only copies made by
    /// WithForwardExtent carry one.
    /// </summary>
    [System.NonSerialized] private float _forwardExtentOverride = 0f;
    
    /// <summary>
    /// Tall enough that whatever stands on the ground reads as inside it.
    /// </summary>
    protected const float VERTICAL_HALF_EXTENT = 10f;

    /// <summary>
    /// Every collider inside the area, placed at the given pawn.
    /// </summary>
    public abstract Collider[] Overlap(Transform pawn);

    /// <summary>
    /// Widest the area is, in Unity units.
    /// </summary>
    public abstract float GetLateralExtent();

    /// <summary>
    /// How far the area reaches forward, in Unity units.
    /// </summary>
    public abstract float GetForwardExtent();

    /// <summary>
    /// The area's hit radius, in Unity units.
    /// </summary>
    public abstract float GetHitRadius();

    /// <summary>
    /// Local scale for a visual object that stands in for the area.
    /// </summary>
    public abstract UnityEngine.Vector3 GetVisualScale(UnityEngine.Vector3 visualObjectLocalScale, UnityEngine.Vector3 offset);

    public abstract void DrawGizmo(Transform pawn);

    /// <summary>
    /// The shape a pawn carries, or null if it is not an area at all.
    /// </summary>
    public static AOEPawnShape Resolve(CasteablePawnSO pawn, float forwardExtent)
    {
        // Both a non-area pawn and an area without a shape give null.
        if (pawn is not AoEPawnDefinition { Shape: {} } aoeDefinition)
        {
            return null;
        }

        // Written so that NaN, like zero or a negative value, falls back to the shared shape.
        if (!(forwardExtent > 0))
        {
            return aoeDefinition.Shape;
        }
        
        return aoeDefinition.Shape.WithForwardExtent(forwardExtent);
    }
    
    // Returns an independent copy carrying the new forward extent, leaving the shared definition untouched.
    public AOEPawnShape WithForwardExtent(float extentInUnityUnits)
    {
        // A shallow copy; it is enough because the shapes only hold value-type fields.
        var copy = (AOEPawnShape)MemberwiseClone();
        copy._forwardExtentOverride = extentInUnityUnits;
        return copy;
    }
    
    // The override, when set, replaces the serialized forward extent.
    protected float ResolveForwardExtent(float serializedExtent)
    {
        // A zero, negative or NaN override counts as unset.
        if (!(_forwardExtentOverride > 0))
        {
            return serializedExtent;
        }
        
        return _forwardExtentOverride;
    }
}
