/*
 * Behavior Designer movement getter that, on start, picks a random point within radius of this
 * task's transform and snaps it to the NavMesh, storing it as the position to go to. The update
 * then succeeds only when that stored position is non-zero.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;


[TaskCategory("JalteLio/Movement")]
[TaskName("Get New Position")]
public class GetNewPosition : Action
{
    public SharedFloat radius;
    public SharedVector3 positionToGoTo;

    public override void OnStart()
    {
        // A zero or negative radius skips sampling and leaves the previous position as it was.
        if (radius.Value <= 0f)
        {
            return;
        }

        // Sample a random point within the radius on the NavMesh.
        if (NavMesh.SamplePosition(Random.insideUnitSphere * radius.Value + transform.position, out NavMeshHit navHit, radius.Value, NavMesh.AllAreas))
        {
            // Store the newly generated position.
            positionToGoTo.Value = navHit.position;
        }

    }

    public override TaskStatus OnUpdate()
    {
        // Vector3.zero stands for "no position", so a real target at the world origin is also
        // reported as Failure.
        if(positionToGoTo.Value == Vector3.zero)
        {
            return TaskStatus.Failure;
        }
        return TaskStatus.Success;
    }
}
