/*
 * Succeeds when the target actor's health is at or below the shared threshold. An unassigned or
 * empty target fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class IsMinionBelowHealthThreshold : Conditional
{
    public SharedActor TargetController;
    public SharedInt HealthThreshold;

    public override TaskStatus OnUpdate()
    {
        if (TargetController == null || TargetController.Value == null)
            return TaskStatus.Failure;

        // Equal values succeed; for example, health 50 against a threshold of 50 passes.
        if (TargetController.Value.GetHealth() <= HealthThreshold.Value)
            return TaskStatus.Success;

        return TaskStatus.Failure;
    }
}
