/*
 * Reads the castable's pawn data into PawnSO and succeeds when that data is a ProjectilePawnSO,
 * failing otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Combat")]
public class IsCasteableProjectile : Conditional
{
    public SharedBaseCastable Castable;

    // output
    [Header("Output")]
    public CasteablePawnSO PawnSO;

    public override TaskStatus OnUpdate()
    {
        // PawnSO is a plain field here rather than a shared variable, so the value stays on this
        // task instance.
        PawnSO = Castable.Value.CasteableData.castingData.casteablePawnData;

        if (PawnSO as ProjectilePawnSO != null)
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }
}
