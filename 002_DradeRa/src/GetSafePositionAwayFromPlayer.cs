using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Chooses a point inside the box on the side away from the avoided champion, plus a random jitter,
/// clamped to the box and snapped to the navmesh.
/// </summary>
[TaskName("Get Safe Position Away From Player")]
[TaskCategory("JalteLio/Movement")]
public class GetSafePositionAwayFromPlayer : Action
{
    public SharedOrientedBox2D Box;

    [Header("Player Avoidance")] public SharedChampionController ChampionControllerToAvoid;

    public SharedFloat AvoidanceStrength = 0.7f; // 0 = ignore player, 1 = max avoidance
    public SharedFloat Randomness = 0.3f; // Adds unpredictability
    private SharedFloat NavSampleDistance = 1f;

    [Header("Debug Visualization")] public SharedBool ShowDebugGizmos = true;

    [Header("Output")] public SharedVector3 PositionToGoTo;

    Vector3 debugIdealPosition;
    Vector3 debugPlayerPosition;
    Vector3 debugBoxCenter;

    // Helper to get player transform
    private Transform TransformToAvoid => ChampionControllerToAvoid.Value.transform;

    public override void OnStart()
    {
        var box = Box.Value;
        if (box == null || ChampionControllerToAvoid.Value == null)
        {
            // Clearing the value to zero makes OnUpdate fail instead of reusing a stale point.
            PositionToGoTo.Value = Vector3.zero;
            return;
        }

        // Calculate box rotation
        var rotation = Quaternion.Euler(0, box.Rotation, 0);
        Vector3 boxCenter = new(box.Center.x, this.transform.position.y, box.Center.y);
        debugBoxCenter = boxCenter;

        // Get the player's position
        Vector3 otherEntityPosition = TransformToAvoid.position;
        debugPlayerPosition = otherEntityPosition;

        // Vector from the player to the box center
        Vector3 localPlayerPos = boxCenter - otherEntityPosition;

        // Ignore Y-axis (since this is 2D in XZ plane)
        localPlayerPos.y = 0;

        // --- Avoidance Logic ---
        // 1. Get direction AWAY from player (local space)
        Vector3 awayDirection = Quaternion.Inverse(rotation) * localPlayerPos.normalized;

        // 2. Calculate the "ideal" escape point (far corner in away direction)
        float strength = Mathf.Clamp01(AvoidanceStrength.Value);
        // Each axis of the unit away-direction scales its own half-extent. For example, with away
        // (0.6, 0, 0.8), half-extents (10, 5) and strength 0.7, the ideal point is (4.2, 0, 2.8).
        // If the champion stands at the box center, the direction is zero and the ideal point is
        // the center.
        Vector3 idealLocalPos = new(
            awayDirection.x * box.HalfExtents.x * strength,
            0,
            awayDirection.z * box.HalfExtents.y * strength
        );

        // 3. Convert to world space
        Vector3 Ideal = boxCenter + (rotation * idealLocalPos);
        debugIdealPosition = Ideal;

        // 4. Add some randomness (still within box bounds)
        float rx = Mathf.Clamp01(Randomness.Value);

        // The jitter can reach ±Randomness of each half-extent. Together with the ideal offset
        // this can exceed the box, which is why the clamp below is needed.
        Vector3 randomOffset = new(
            UnityEngine.Random.Range(-box.HalfExtents.x, box.HalfExtents.x) * rx,
            0,
            UnityEngine.Random.Range(-box.HalfExtents.y, box.HalfExtents.y) * rx
        );

        Vector3 finalLocalPos = idealLocalPos + randomOffset;

        // Clamp to ensure we stay inside the box
        finalLocalPos.x = Mathf.Clamp(finalLocalPos.x, -box.HalfExtents.x, box.HalfExtents.x);
        finalLocalPos.z = Mathf.Clamp(finalLocalPos.z, -box.HalfExtents.y, box.HalfExtents.y);

        // Convert back to world space
        Vector3 finalPoint = boxCenter + (rotation * finalLocalPos);

        // Snap to navmesh
        if (UnityEngine.AI.NavMesh.SamplePosition(
                finalPoint,
                out UnityEngine.AI.NavMeshHit hit,
                NavSampleDistance.Value,
                UnityEngine.AI.NavMesh.AllAreas))
        {
            finalPoint = hit.position;
        }

        PositionToGoTo.Value = finalPoint;
    }

    public override TaskStatus OnUpdate()
    {
        if (PositionToGoTo.Value == Vector3.zero)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }

    public override void OnDrawGizmos()
    {
        if (!ShowDebugGizmos.Value || Box.Value == null)
            return;

        // Draw player position and avoidance direction
        if (TransformToAvoid != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(debugPlayerPosition, 0.5f);
            Gizmos.color = new Color(1, 0.5f, 0, 0.5f);
            Gizmos.DrawLine(debugPlayerPosition, debugBoxCenter);

            // Draw ideal escape position
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(debugBoxCenter, debugIdealPosition);
            Gizmos.DrawWireSphere(debugIdealPosition, 0.3f);
        }

        // Draw final position
        if (PositionToGoTo.Value != Vector3.zero)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(PositionToGoTo.Value, 0.4f);
            Gizmos.color = new Color(1, 1, 0, 0.5f);
            Gizmos.DrawLine(transform.position, PositionToGoTo.Value);
        }
    }
}
