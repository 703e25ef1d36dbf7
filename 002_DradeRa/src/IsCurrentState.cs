/*
 * Succeeds while the champion's current state equals the inspector-chosen StateToCheck and fails
 * otherwise. It only reads the state.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Conditionals")]
public class IsCurrentState : Conditional
{
    [Header("Input")]
    public SharedChampionController SelfController;
    public ActorStates StateToCheck;
    
    public override TaskStatus OnUpdate()
    {
        if (SelfController.Value.GetState() == StateToCheck)
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }
}
