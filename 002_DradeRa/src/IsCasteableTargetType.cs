/*
 * Succeeds when the target type declared by the castable's pawn data equals the shared TargetType.
 * Fails when they differ or when the Castable shared variable is unassigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Combat")]
public class IsCasteableTargetType : Conditional
{
    public SharedBaseCastable Castable;
    public SharedPawnTargetEnum TargetType;

    public override TaskStatus OnUpdate()
    {
        if (Castable == null) return TaskStatus.Failure;
        
        var pawnType = Castable.Value.CasteableData.castingData.casteablePawnData.PawnTargetType;

        if (TargetType.Value == pawnType) return TaskStatus.Success;
        
        return TaskStatus.Failure;
    }
}
