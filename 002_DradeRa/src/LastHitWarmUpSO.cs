/*
 * Stores a last-hit training's StandardDefinition together with minion and minion-spawner
 * definitions, and sends all three through one flat string-keyed dictionary shared with the base
 * class. Serialize writes the minion, spawner and training entries in that order. Deserialize
 * rebuilds them as new objects in the same order, each reading its own keys.
 */
using System.Collections.Generic;
using UnityEngine;


public class LastHitWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;

    public LastHitWarmUpMinionSpawnerDefinition lastHitWarmUpMinionSpawnerDefinition;

    public LastHitWarmUpMinionDefinition lastHitWarmUpMinionDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        lastHitWarmUpMinionDefinition.Serialize(fs);

        lastHitWarmUpMinionSpawnerDefinition.Serialize(fs);


        trainingDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        lastHitWarmUpMinionDefinition = new LastHitWarmUpMinionDefinition();
        lastHitWarmUpMinionDefinition.Deserialize(fs);

        lastHitWarmUpMinionSpawnerDefinition = new LastHitWarmUpMinionSpawnerDefinition();
        lastHitWarmUpMinionSpawnerDefinition.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
    }
}
