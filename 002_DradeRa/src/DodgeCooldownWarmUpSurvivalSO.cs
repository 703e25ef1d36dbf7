/*
 * Survival variant of the dodge-with-cooldown settings: a SurvivalDefinition, the same
 * WarmUpPlayerDefinition as the standard mode, and progression definitions for abilities and the
 * four enemy kinds. All of them write into and read from one flat string-keyed dictionary, with
 * the base class first.
 */
using System.Collections.Generic;
using UnityEngine;


public class DodgeCooldownWarmUpSurvivalSO : TrainingParentSO
{
    public SurvivalDefinition trainingDefinition;
    /// <summary>
    /// The player part keeps the non-progression WarmUpPlayerDefinition type, while the abilities
    /// and enemy parts use progression types.
    /// </summary>
    public WarmUpPlayerDefinition playerDefinition;
    public WarmUpAbilitiesProgressionDefinition abilitiesDefinition;

    public WarmupClassicEnemyProgressionDefinition ClassicEnemy;
    public WarmupSinoidalEnemyProgressionDefinition SinoidalEnemy;
    public WarmupInvisEnemyProgressionDefinition InvisEnemy;
    public WarmupRandomEnemyProgressionDefinition RandomEnemy;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);
        playerDefinition.Serialize(fs);
        abilitiesDefinition.Serialize(fs);
        ClassicEnemy.Serialize(fs);
        SinoidalEnemy.Serialize(fs);
        InvisEnemy.Serialize(fs);
        RandomEnemy.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        // Each part is built as a new object before it reads, so no values from an earlier load
        // carry over.
        base.Deserialize(fs);

        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);

        playerDefinition = new WarmUpPlayerDefinition();
        playerDefinition.Deserialize(fs);

        abilitiesDefinition = new WarmUpAbilitiesProgressionDefinition();
        abilitiesDefinition.Deserialize(fs);

        ClassicEnemy = new WarmupClassicEnemyProgressionDefinition();
        ClassicEnemy.Deserialize(fs);

        SinoidalEnemy = new WarmupSinoidalEnemyProgressionDefinition();
        SinoidalEnemy.Deserialize(fs);

        InvisEnemy = new WarmupInvisEnemyProgressionDefinition();
        InvisEnemy.Deserialize(fs);

        RandomEnemy = new WarmupRandomEnemyProgressionDefinition();
        RandomEnemy.Deserialize(fs);
    }
}
