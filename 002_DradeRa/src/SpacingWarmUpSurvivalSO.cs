/*
 * Survival variant of the spacing warm-up settings, using a survival definition and progression
 * definitions for the player and the enemy. All three share one flat dictionary with the base
 * keys.
 */
using System.Collections.Generic;
using UnityEngine.Serialization;

public class SpacingWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public SpacingWarmUpPlayerProgressionDefinition playerDefinition;
    public SpacingWarmUpEnemyProgresionDefinition enemyDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        playerDefinition.Serialize(fs);
        enemyDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // Each definition is created fresh and then filled from the dictionary, so Serialize works
        // once this has run.
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        playerDefinition = new SpacingWarmUpPlayerProgressionDefinition();
        playerDefinition.Deserialize(fs);

        enemyDefinition = new SpacingWarmUpEnemyProgresionDefinition();
        enemyDefinition.Deserialize(fs);
    }
}
