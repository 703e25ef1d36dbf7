/*
 * Survival counterpart of the defensive kiting settings: a SurvivalDefinition plus player and
 * enemy progression definitions, all written into and read from one shared string-keyed
 * dictionary. Each part adds its own keys, and Dictionary.Add rejects duplicates, so their key
 * sets must not overlap.
 */
using System.Collections.Generic;
using UnityEngine;


public class DefensiveKitingWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    public KitingWarmUpPlayerProgressionDefinition playerDefinition;
    public KitingWarmUpEnemyProgressionDefinition enemyDefinition;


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

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        playerDefinition = new KitingWarmUpPlayerProgressionDefinition();
        playerDefinition.Deserialize(fs);

        enemyDefinition = new KitingWarmUpEnemyProgressionDefinition();
        enemyDefinition.Deserialize(fs);
    }
}
