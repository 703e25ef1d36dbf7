/*
 * Survival-style aim settings with the same layout as the microgame one, but built from survival
 * and progression definitions. Serialize writes the base data and then each definition into one
 * dictionary; Deserialize rebuilds the base and fresh definition instances from it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AimSurvivalSO : TrainingParentSO
{
    [Header("Training Parameters")]
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public RoamTargetSpawnProgressionDefinition RoamTargetsDefinition;

    public override void Serialize(Dictionary <string, object> fs){
        base.Serialize(fs);

        // All three definitions must be assigned before Serialize, since each is called directly.
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        RoamTargetsDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        idleCounterDefinition = new IdleCounterProgressionDefinition();
        idleCounterDefinition.Deserialize(fs);

        RoamTargetsDefinition = new RoamTargetSpawnProgressionDefinition();
        RoamTargetsDefinition.Deserialize(fs);
    }

}
