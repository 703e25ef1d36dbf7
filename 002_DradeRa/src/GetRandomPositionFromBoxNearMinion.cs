using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Picks a point that lies both in the oriented box and within the MinRadius to MaxRadius ring
/// around the target, or around the box center when there is no target. The point is then snapped
/// to the navmesh.
/// </summary>
[TaskCategory("JalteLio/Movement")]
[TaskName("Get Random Position From Box Near Minion")]
public class GetRandomPositionFromBoxNearMinion : Action
{
    public SharedOrientedBox2D Box;

    public SharedGameObject Target;

    public SharedFloat MinRadius;
    public SharedFloat MaxRadius;

    [Header("Output")] public SharedVector3 PositionToGoTo;

    private float NavSampleDistance = 1f;
    private int MaxAttempts = 8;

    private Transform TargetTransform => Target.Value != null ? Target.Value.transform : null;

    public override void OnStart()
    {
        OrientedBox2D box = Box.Value;
        // The box is 2D, so its Center.y maps to world Z. The height comes from this agent.
        var bBoxCenter = new Vector3(box.Center.x, this.transform.position.y, box.Center.y);
        Quaternion rotation = Quaternion.Euler(0f, box.Rotation, 0f);
        Vector2 halfExtents = box.HalfExtents;

        // Reference point for distance calculation: target if available, otherwise the box center.
        Vector3 reference = (Target.Value != null) ? TargetTransform.position : bBoxCenter;

        Vector3 finalPoint = Vector3.zero;

        // Try to find a point inside both the box and the circular distance range.
        for (int i = 0; i < MaxAttempts; i++)
        {
            // Pick a random local point within the box bounds.
            float randomX = UnityEngine.Random.Range(-halfExtents.x, halfExtents.x);
            float randomZ = UnityEngine.Random.Range(-halfExtents.y, halfExtents.y);
            Vector3 localOffset = new Vector3(randomX, 0f, randomZ);

            // Transform local offset to world space using the box rotation and center.
            Vector3 candidate = bBoxCenter + (rotation * localOffset);

            float dist = Vector3.Distance(candidate, reference);

            // If candidate is within the allowed radial range, accept it.
            if (dist >= MinRadius.Value && dist <= MaxRadius.Value)
            {
                finalPoint = candidate;
                break;
            }
        }

        // Fallback: if no candidate found inside the intersection after attempts,
        // pick a random point on the ring between MinRadius and MaxRadius around the reference point.
        if (finalPoint == Vector3.zero)
        {
            float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
            // The radius is uniform rather than area-weighted, so fallback points cluster toward
            // the inner edge of the ring. The fallback can also land outside the box.
            float radius = UnityEngine.Random.Range(MinRadius.Value, MaxRadius.Value);
            Vector3 ringOffset = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
            finalPoint = reference + ringOffset;
        }

        // Snap to navmesh avoiding invalid positions
        if (UnityEngine.AI.NavMesh.SamplePosition(finalPoint, out UnityEngine.AI.NavMeshHit hit, NavSampleDistance,
                UnityEngine.AI.NavMesh.AllAreas))
            PositionToGoTo.Value = hit.position;
        else
            PositionToGoTo.Value = finalPoint;
    }

    public override TaskStatus OnUpdate()
    {
        if (PositionToGoTo.Value == Vector3.zero)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
}
