/*
 * Picks a random point inside an oriented 2D box laid on the XZ plane, at this agent's height, and
 * snaps it to the navmesh when one lies within NavSampleDistance. Optional center bias pulls the
 * point toward the box center. OnUpdate succeeds once the output is non-zero.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Movement")]
[TaskName("Get Random Position From Oriented Box")]
public class GetRandomPositionFromOrientedBox : Action
{
    public SharedOrientedBox2D Box;
    public SharedFloat MaxRadius;

    [Header("Center Bias")] public SharedBool UseCenterBias = false;
    public SharedFloat CenterBiasStrength = 0.5f; // 0 = uniform, 1 = full center
    private SharedFloat NavSampleDistance = 1f;
    [Header("Output")] public SharedVector3 PositionToGoTo;

    public override void OnStart()
    {
        var box = Box.Value;
        // Returning here leaves PositionToGoTo with its previous value.
        if (box == null) return;

        float randomX, randomZ;

        if (UseCenterBias.Value)
        {
            float biasFactor = Mathf.Clamp01(CenterBiasStrength.Value);
            float rawX = UnityEngine.Random.Range(-box.HalfExtents.x, box.HalfExtents.x);
            float rawZ = UnityEngine.Random.Range(-box.HalfExtents.y, box.HalfExtents.y);
            float biasedX = 0f;
            float biasedZ = 0f;

            // Interpolating toward zero scales the offset: with strength 0.5, a raw offset of 4
            // becomes 2, and with strength 1 every pick is the box center.
            randomX = Mathf.Lerp(rawX, biasedX, biasFactor);
            randomZ = Mathf.Lerp(rawZ, biasedZ, biasFactor);
        }
        else
        {
            randomX = UnityEngine.Random.Range(-box.HalfExtents.x, box.HalfExtents.x);
            randomZ = UnityEngine.Random.Range(-box.HalfExtents.y, box.HalfExtents.y);
        }

        var localOffset = new Vector3(randomX, 0, randomZ);

        var rotation = Quaternion.Euler(0, box.Rotation, 0);
        // The box's 2D Center maps x to world X and y to world Z.
        Vector3 finalPoint = new(
            box.Center.x, this.transform.position.y, box.Center.y);

        // The offset is rotated by the box's yaw so picks follow the box orientation.
        finalPoint += rotation * localOffset;

        // Snap to navmesh
        if (UnityEngine.AI.NavMesh.SamplePosition(
                finalPoint,
                out UnityEngine.AI.NavMeshHit hit,
                NavSampleDistance.Value,
                UnityEngine.AI.NavMesh.AllAreas))
        {
            // If no navmesh point is close enough, the unsnapped point is kept.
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
}
