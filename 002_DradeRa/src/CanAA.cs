using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

// Conditional companion to AutoAttackActor. Fails only while the
// champion's attacking state reports that it cannot attack yet.
[TaskCategory("JalteLio/Getters")]
public class CanAA : Conditional
{
    public SharedChampionController SelfController;

    /// <summary>
    /// Succeeds in every state except an attacking state that reports it cannot attack.
    /// </summary>
    public override TaskStatus OnUpdate()
    {
        bool canAttack = true;

        if (SelfController.Value.GetAState() is StateAttacking stateAttacking)
        {
            canAttack = stateAttacking.CanAttack();
        }

        if (!canAttack)
        {
            return TaskStatus.Failure;
        }

        return TaskStatus.Success;
    }
}
