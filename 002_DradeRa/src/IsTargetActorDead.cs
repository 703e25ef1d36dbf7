/*
 * Succeeds while the actor exists and is not in the Dead state. A null or dead actor fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Vector3")]
public class IsTargetActorDead : Conditional
{
    public SharedActor ActorToCheck;

    private bool _isDead;

    public override TaskStatus OnUpdate()
    {
        if (ActorToCheck.Value == null || ActorToCheck.Value.GetState() == ActorStates.Dead)
            return TaskStatus.Failure;

        return TaskStatus.Success;
    }
}
