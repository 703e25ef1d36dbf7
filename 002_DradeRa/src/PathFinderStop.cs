/*
 * Stops the champion's pathfinder once when the task starts, then reports success on every update.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Action")]
[TaskName("Pathfinder Stop")]
public class PathFinderStop : Action
{
    public SharedChampionController SelfController;
    public override void OnStart()
    {
        SelfController.Value.Pathfinder.Stop();
    }
    
    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
