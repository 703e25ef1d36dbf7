/*
 * Sets the champion's base movement speed from MovementSpeed at start. Each tick it issues a walk
 * order toward the target transform's current position, so a moving target is followed while the
 * task is re-run.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Movement")]

[TaskName("Go To Transform")]
public class GoToTransform : Action
{
    [BehaviorDesigner.Runtime.Tasks.Tooltip("How fast to move")] public SharedIntLogaritmic MovementSpeed;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("Target transform to go to")] public SharedTransform TargetTransform;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("this BT's agent controller")]
    public SharedChampionController Controller;

    public override void OnStart()
    {
        if (MovementSpeed != null)
        {
            Controller.Value.SetBaseMovementSpeed(MovementSpeed.Value.GetValue());
        }
    }

    public override TaskStatus OnUpdate()
    {
        // Fails on a non-positive speed or a missing target; otherwise it succeeds as soon as the
        // order is given.
        if (MovementSpeed.Value.GetValue() <= 0 || TargetTransform.Value == null)
            return TaskStatus.Failure;
        Controller.Value.ToWalk(TargetTransform.Value.position);
        return TaskStatus.Success;
    }

    public override void OnEnd()
    {
    }
}
