/*
 * Sends this champion a walk order to positionToGoTo on each tick and reports Success right away,
 * without waiting to arrive. A conditional abort stops the cached pathfinder.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;


[TaskName("Go To Position")]
public class GoToPosition : Action
{
    public SharedChampionController ThisChampionController;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("How fast to move")] public SharedIntLogaritmic MovementSpeed;
    [BehaviorDesigner.Runtime.Tasks.Tooltip("Target position to go to")] public SharedVector3 positionToGoTo;
    private ActorPathfinder _agent;
    private bool _hasSetDestination;

    public override void OnStart()
    {
        // Cached so OnConditionalAbort can stop movement.
        _agent = ThisChampionController.Value.Pathfinder;
        _hasSetDestination = false;
    }

    public override TaskStatus OnUpdate()
    {
        ThisChampionController.Value.ToWalk(positionToGoTo.Value);
        return TaskStatus.Success;
    }

    public override void OnConditionalAbort()
    {
        Debug.Log("aborted");
        _agent.Stop();
    }
}
