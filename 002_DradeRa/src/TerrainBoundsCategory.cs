using UnityEngine;

// Tags any collider in the terrain hierarchy (visual mesh, nav/path probe, ability-cast blocker,
// ...) with the terrain categories it represents. All colliders on one terrain object can carry
// this same component, so every raycast/probe/SAT query that hits one of them resolves to the
// same category mask without relying on layer numbers. Inherited by children, so it's enough to
// put it on the object that holds the colliders. Queries that hit a collider without this
// component (or with no component at all) are treated as TrainingBoundary.
public class TerrainBoundsCategory : MonoBehaviour
{
    [SerializeField] private TerrainCategory _category = TerrainCategory.TrainingBoundary;

    public TerrainCategory Category => _category;

    /// <summary>
    /// Searches the collider's own object and its parents; the nearest component wins.
    /// </summary>
    public static TerrainCategory Of(Collider collider)
    {
        var boundsCategory = collider.GetComponentInParent<TerrainBoundsCategory>();
        return boundsCategory != null ? boundsCategory.Category : TerrainCategory.TrainingBoundary;
    }
}
