/*
 * Copies the castable's pawn data into the shared PawnSO output, whatever its type. Succeeds only
 * when that data is an AoE pawn definition.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("JalteLio/Combat")]
public class IsCasteableAOE : Conditional
{
    public SharedBaseCastable Castable;

    // output
    [Header("Output")]
    public SharedCasteablePawnSO PawnSO;
    
    public override TaskStatus OnUpdate()
    {
        PawnSO.Value = Castable.Value.CasteableData.castingData.casteablePawnData;
        
        // The output is written before this type test, so it is set even when the task fails.
        if (PawnSO.Value as AoEPawnDefinition != null)
        {
            return TaskStatus.Success;
        }
        
        return TaskStatus.Failure;
    }
}
