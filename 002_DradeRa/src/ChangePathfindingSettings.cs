/*
 * Behavior Designer action that gives the champion's current NavMesh agent a new avoidance radius
 * and turns the pathfinder's obstacle off or on. OnStart looks up the pathfinder and its agent and
 * keeps them, and OnUpdate applies the settings or fails if either one is missing.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

[TaskName("Change Pathfinding Settings")]
[TaskCategory("JalteLio")]
public class ChangePathfindingSettings : Action
{
    public SharedChampionController ThisChampionController;

    [Header("New Settings")]
    public float ObstacleAvoidanceRadius;
    public bool deactivateObstacle;

    ActorPathfinder _actorPathfinder;
    private NavMeshAgent _navmehsAgent;
    public override void OnStart()
    {
        // A null controller leaves both cached references null, so the next update fails instead
        // of throwing.
        _actorPathfinder = ThisChampionController.Value != null ? ThisChampionController.Value.Pathfinder : null;
        _navmehsAgent = _actorPathfinder != null ? _actorPathfinder.CurrentAgent : null;
    }

    public override TaskStatus OnUpdate()
    {
        if(_navmehsAgent == null ||  _actorPathfinder == null)
        {
            return TaskStatus.Failure;
        }
        // The radius goes to the agent cached at start, even if the pathfinder has switched agents
        // since then.
        _navmehsAgent.radius = ObstacleAvoidanceRadius;
        if(deactivateObstacle)
        {
            _actorPathfinder.DeactivateObstacle();
        }
        else
        {
           _actorPathfinder.EnableObstacle();
        }
        return TaskStatus.Success;
    }
}
