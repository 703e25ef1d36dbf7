/*
 * Spacing warm-up settings made of a standard, a player and an enemy definition. All three write
 * into and read from one shared flat dictionary after the base keys.
 */
using System.Collections.Generic;
using UnityEngine.Serialization;

public class SpacingWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public SpacingWarmUpPlayerDefinition playerDefinition;
    
    public SpacingWarmUpEnemyDefinition enemyDefinition;
    
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        // These fields have no initializers, so they must be assigned, for example by Deserialize,
        // before Serialize runs.
        trainingDefinition.Serialize(fs);
        playerDefinition.Serialize(fs);
        enemyDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        playerDefinition = new SpacingWarmUpPlayerDefinition();
        playerDefinition.Deserialize(fs);

        enemyDefinition = new SpacingWarmUpEnemyDefinition();
        enemyDefinition.Deserialize(fs);
    }
    
}
