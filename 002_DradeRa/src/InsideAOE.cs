/*
 * Checks whether this champion stands inside an area-of-effect cast. It reads the cast's pawn data
 * as an AoE definition and publishes the cast target position as the AoE centre. It succeeds when
 * the champion is closer to that centre than the definition's hit radius.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

[TaskCategory("JalteLio/Combat")]
public class InsideAOE : Conditional
{
    public SharedChampionController thisChampionController;
    public SharedBaseCastable BaseCasteable;
    public SharedCastData CastData;

    // output
    [Header("Output")]
    public SharedVector3 AoEPosition;

    Transform ThisTransform => thisChampionController.Value.transform;
    
    public override TaskStatus OnUpdate()
    {
        var definition = BaseCasteable.Value.CasteableData.castingData.casteablePawnData as AoEPawnDefinition;

        // A castable without AoE pawn data fails here, before the output position is written.
        if (definition == null)
        {
            Debug.LogError($"{definition} is not castable");
            return TaskStatus.Failure;
        }
        
        AoEPosition.Value = CastData.Value.TargetPosition;
        float distanceFromAoECenter = Vector3.Distance(CastData.Value.TargetPosition, ThisTransform.position);
        
        // The test is strictly less-than, so a champion exactly on the radius counts as outside.
        if (distanceFromAoECenter < definition.GetHitRadius())
        {
            return TaskStatus.Success;
        }

        return TaskStatus.Failure;
    }
}
