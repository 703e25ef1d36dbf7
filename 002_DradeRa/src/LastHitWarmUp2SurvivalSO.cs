/*
 * Survival form of the second last-hit settings: the spawn radius stays a plain float, while the
 * click-spawn, minion and spawner parts use progression definitions alongside a
 * SurvivalDefinition. Serialize and Deserialize visit the parts in the same order, and each part
 * writes or reads its own keys in one shared string-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine;


public class LastHitWarmUp2SurvivalSO : TrainingParentSO
{
    public float spawnAreaRadius;

    public SurvivalDefinition trainingDefinition;

    public WarmUpClickSpawnProgressionDefinition warmUpClickSpawnDefinition;

    public LastHitWarmUpMinionSpawnerProgressionDefinition LastHitWarmUpMinionSpawnerDefinition;

    public LastHitWarmUpMinionProgressionDefinition LastHitWarmUpMinionDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        fs.Add("spawnAreaRadius", spawnAreaRadius);

        warmUpClickSpawnDefinition.Serialize(fs);

        LastHitWarmUpMinionDefinition.Serialize(fs);

        LastHitWarmUpMinionSpawnerDefinition.Serialize(fs);

        trainingDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        // Every definition is created anew before it reads, so a second Deserialize call keeps no
        // objects from the first.
        spawnAreaRadius = FSConverter.ToFloat("spawnAreaRadius", fs, 0f);

        warmUpClickSpawnDefinition = new WarmUpClickSpawnProgressionDefinition();
        warmUpClickSpawnDefinition.Deserialize(fs);

        LastHitWarmUpMinionDefinition = new LastHitWarmUpMinionProgressionDefinition();
        LastHitWarmUpMinionDefinition.Deserialize(fs);

        LastHitWarmUpMinionSpawnerDefinition = new LastHitWarmUpMinionSpawnerProgressionDefinition();
        LastHitWarmUpMinionSpawnerDefinition.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
    }
}
