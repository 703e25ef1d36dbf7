/*
 * Succeeds only while the champion's pathfinder reports an active path, so a tree can branch on
 * whether movement is still underway.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio")]
public class HasPath : Conditional
{
    public SharedChampionController ThisChampionController;

    ActorPathfinder Agent => ThisChampionController.Value.Pathfinder;

    public override TaskStatus OnUpdate()
    {
        if (!Agent.HasPath())
            return TaskStatus.Failure;
        return TaskStatus.Success;
    }
}
