/*
 * Behavior-tree action that orders the champion to auto-attack the target actor in the tick it
 * runs. It fails without acting when either shared variable is unassigned, the target is out of
 * auto-attack range, GetCanAttack is false, or the current state is a StateAttacking whose
 * CanAttack is false. Otherwise it calls ToAttack and succeeds.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Combat")]
public class AutoAttackActor : Action
{
    public SharedChampionController SelfController;
    public SharedActor TargetActor;

    public override TaskStatus OnUpdate()
    {
        if (SelfController == null || TargetActor == null)
        {
            return TaskStatus.Failure;
        }

        if (!SelfController.Value.IsInAutoAttackRange(TargetActor.Value) ||
            !SelfController.Value.GetCanAttack())
        {
            return TaskStatus.Failure;
        }

        // Respect the attacking state's cooldown lock.
        if (SelfController.Value.GetAState() is StateAttacking stateAttacking
            && !stateAttacking.CanAttack())
        {
            return TaskStatus.Failure;
        }

        SelfController.Value.ToAttack(TargetActor.Value);
        return TaskStatus.Success;
    }
}
