/*
 * Keeps a kiting training's standard, player and enemy settings and moves them through one shared
 * string-keyed dictionary. Serialize passes that dictionary to the base class and then to each
 * definition in turn. Deserialize swaps in new definition objects and lets each one read its own
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;


public class DefensiveKitingWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public KitingWarmUpPlayerDefinition playerDefinition;
    public KitingWarmUpEnemyDefinition enemyDefinition;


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

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        playerDefinition = new KitingWarmUpPlayerDefinition();
        playerDefinition.Deserialize(fs);

        enemyDefinition = new KitingWarmUpEnemyDefinition();
        enemyDefinition.Deserialize(fs);
    }
}
