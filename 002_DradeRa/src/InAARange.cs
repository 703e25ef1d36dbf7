/*
 * Succeeds when this champion reports the target actor within its auto-attack range. Fails
 * otherwise, or when either shared variable is unassigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Combat")]
[TaskName("In AutoAttack Range")]
public class InAARange : Conditional
{
    public SharedChampionController ThisChampionController;
    public SharedActor TargetActor;

    public override TaskStatus OnUpdate()
    {
        if (ThisChampionController == null || TargetActor == null)
            return TaskStatus.Failure;
        
        if (ThisChampionController.Value.IsInAutoAttackRange(TargetActor.Value))
            return TaskStatus.Success;

        return TaskStatus.Failure;
    }
}
