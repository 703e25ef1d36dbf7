/*
 * Aim microgame training settings, written into and rebuilt from one shared key-value dictionary.
 * The base data goes first, then each of the three definitions adds or reads its own keys.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AimMicrogameSO : TrainingParentSO
{
    [Header("Training Parameters")]
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public RoamTargetSpawnDefinition RoamTargetsDefinition;

    public override void Serialize(Dictionary <string, object> fs){
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        RoamTargetsDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary <string, object> fs){
        base.Deserialize(fs);

        // Each definition is replaced by a fresh instance before reading, so values from an
        // earlier load never carry over.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        idleCounterDefinition = new IdleCounterDefinition();
        idleCounterDefinition.Deserialize(fs);

        RoamTargetsDefinition = new RoamTargetSpawnDefinition();
        RoamTargetsDefinition.Deserialize(fs);
    }

}
