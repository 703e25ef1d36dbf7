/*
 * Holds a last-hit training's settings: a spawn radius, a StandardDefinition, a click-spawn
 * definition, and minion and minion-spawner definitions. Serialize writes the radius and then each
 * definition into one flat string-keyed dictionary after the base class. Deserialize reads the
 * radius and rebuilds each definition in the same order.
 */
using System.Collections.Generic;
using UnityEngine;


public class LastHitWarmUp2SO : TrainingParentSO
{
    public float spawnAreaRadius;

    public StandardDefinition trainingDefinition;

    public WarmUpClickSpawnDefinition warmUpClickSpawnDefinition;

    /// <summary>
    /// This field shares its type's name. C# resolves new LastHitWarmUpMinionSpawnerDefinition() to
    /// the type and the bare name to the field.
    /// </summary>
    public LastHitWarmUpMinionSpawnerDefinition LastHitWarmUpMinionSpawnerDefinition;

    public LastHitWarmUpMinionDefinition LastHitWarmUpMinionDefinition;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        fs.Add("spawnAreaRadius", spawnAreaRadius);

        LastHitWarmUpMinionDefinition.Serialize(fs);

        LastHitWarmUpMinionSpawnerDefinition.Serialize(fs);

        trainingDefinition.Serialize(fs);

        warmUpClickSpawnDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        spawnAreaRadius = FSConverter.ToFloat("spawnAreaRadius", fs, 0f);

        LastHitWarmUpMinionDefinition = new LastHitWarmUpMinionDefinition();
        LastHitWarmUpMinionDefinition.Deserialize(fs);

        LastHitWarmUpMinionSpawnerDefinition = new LastHitWarmUpMinionSpawnerDefinition();
        LastHitWarmUpMinionSpawnerDefinition.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        warmUpClickSpawnDefinition = new WarmUpClickSpawnDefinition();
        warmUpClickSpawnDefinition.Deserialize(fs);
    }
}
