/*
 * Replaces the champion's current state with a newly built StateNone and succeeds. A null
 * controller value fails without changing anything.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Conditionals")]
public class SetCurrentStateToNone : Action
{
    [Header("Input")]
    public SharedChampionController SelfController;

    public override TaskStatus OnUpdate()
    {
        if (SelfController.Value == null)
        {
            return TaskStatus.Failure;
        }

        // A fresh StateNone is built on each run and given this controller.
        StateNone newState = new StateNone(SelfController.Value);
        SelfController.Value.SetState(newState);
        
        return TaskStatus.Success;
    }
}
