/*
 * Gathers a dodge-with-cooldown training's settings: a StandardDefinition, player and abilities
 * definitions, and four enemy definitions. Serialize hands one flat string-keyed dictionary to the
 * base class and then to each part. Deserialize builds a new instance of each part and lets it
 * read its own entries back.
 */
using System.Collections.Generic;
using UnityEngine;


public class DodgeCooldownWarmUpSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public WarmUpPlayerDefinition playerDefinition;
    public WarmUpAbilitiesDefinition abilitiesDefinition;

    public WarmupClassicEnemyDefinition ClassicEnemy;
    public WarmupSinoidalEnemyDefinition SinoidalEnemy;
    public WarmupInvisEnemyDefinition InvisEnemy;
    public WarmupRandomEnemyDefinition RandomEnemy;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        trainingDefinition.Serialize(fs);
        playerDefinition.Serialize(fs);
        abilitiesDefinition.Serialize(fs);
        // The four enemy definitions share the dictionary with everything written above, so their
        // keys must stay distinct or Dictionary.Add throws.
        ClassicEnemy.Serialize(fs);
        SinoidalEnemy.Serialize(fs);
        InvisEnemy.Serialize(fs);
        RandomEnemy.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);

        playerDefinition = new WarmUpPlayerDefinition();
        playerDefinition.Deserialize(fs);

        abilitiesDefinition = new WarmUpAbilitiesDefinition();
        abilitiesDefinition.Deserialize(fs);

        // Every field is replaced rather than updated, so references held elsewhere to the old
        // definitions no longer reflect this object.
        ClassicEnemy = new WarmupClassicEnemyDefinition();
        ClassicEnemy.Deserialize(fs);

        SinoidalEnemy = new WarmupSinoidalEnemyDefinition();
        SinoidalEnemy.Deserialize(fs);

        InvisEnemy = new WarmupInvisEnemyDefinition();
        InvisEnemy.Deserialize(fs);

        RandomEnemy = new WarmupRandomEnemyDefinition();
        RandomEnemy.Deserialize(fs);
    }

}
