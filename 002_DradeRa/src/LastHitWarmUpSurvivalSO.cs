/*
 * Survival form of the last-hit settings, using a SurvivalDefinition and progression definitions
 * for the minion and its spawner. Both methods pass one shared string-keyed dictionary first to
 * the base class and then to the minion, spawner and training parts in the same order.
 * Dictionary.Add rejects duplicates, so the parts' keys must not overlap.
 */
using System.Collections.Generic;
using UnityEngine;


public class LastHitWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;

    public LastHitWarmUpMinionSpawnerProgressionDefinition lastHitWarmUpMinionSpawnerDefinition;

    public LastHitWarmUpMinionProgressionDefinition lastHitWarmUpMinionDefinition;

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

        lastHitWarmUpMinionDefinition = new LastHitWarmUpMinionProgressionDefinition();
        lastHitWarmUpMinionDefinition.Deserialize(fs);

        lastHitWarmUpMinionSpawnerDefinition = new LastHitWarmUpMinionSpawnerProgressionDefinition();
        lastHitWarmUpMinionSpawnerDefinition.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition(); 
        trainingDefinition.Deserialize(fs);
    }
}
