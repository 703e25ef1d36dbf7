/*
 * Conditional that succeeds while the champion is within Distance of the target position, measured
 * in 3D, and fails when it is farther away.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskNameAttribute("Is in Distance From Point")]
[TaskCategory("JalteLio")]
public class DistanceFromPoint : Conditional
{
    public SharedChampionController ThisChampion;
    public SharedVector3 TargetPosition;
    public float Distance;
    public override TaskStatus OnUpdate()
    {
        // A distance exactly equal to Distance still counts as inside and gives Success.
        if(Vector3.Distance(ThisChampion.Value.transform.position,TargetPosition.Value) > Distance)
        {
            return TaskStatus.Failure;
        }
        return TaskStatus.Success;
    }
}
