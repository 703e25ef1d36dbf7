/*
 * Behavior Designer action that writes the number of entries in the target actor's attackers
 * collection to a float output, and fails when there is no target.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class GetActorAttackerCount : Action
{
    [Header("Input")]
    public SharedActor Target;


    [Header("Output")]
    public SharedFloat Count;
    
    private Actor target => Target.Value;
    public override void OnStart()
    {
        base.OnStart();
    }
    public override TaskStatus OnUpdate()
    {
        if(target == null)
        {
            return TaskStatus.Failure;
        }
        // The integer count is stored in a SharedFloat, so 3 attackers are written as 3.0.
        Count.Value = target.attackers.Count;
       
        return TaskStatus.Success;
    }
}
