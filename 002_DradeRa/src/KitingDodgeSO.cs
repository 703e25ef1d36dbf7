/*
 * Defines a kiting-and-dodge training asset built only from nested definitions: training, player
 * and enemy stats, ranged casters and movement restriction. Serialize lets the base and then each
 * part add keys to one dictionary. Deserialize recreates each part and lets it read back its own
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "KitingDodgeSO", menuName = "Scriptable Objects/KitingDodgeSO")]
[System.Serializable]

public class KitingDodgeSO : TrainingParentSO
{
    public StandardDefinition trainingDefinition;
    public PlayerAndEnemyStatsDefinition playerAndEnemyStatsDefinition;
    public RangedCasterDefinition rangedCasterDefinition;
    public MovementRestrictionDefinition movementRestriction;

    /// <summary>
    /// All four nested definitions must be assigned, and their keys must be distinct, because
    /// Dictionary.Add throws on a duplicate.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        trainingDefinition.Serialize(fs);
        playerAndEnemyStatsDefinition.Serialize(fs);
        rangedCasterDefinition.Serialize(fs);
        movementRestriction.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        // This read sequence differs from the write sequence, with stats first. That is harmless
        // because each part looks its values up by key rather than by position.
        playerAndEnemyStatsDefinition = new PlayerAndEnemyStatsDefinition();
        playerAndEnemyStatsDefinition.Deserialize(fs);
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        rangedCasterDefinition = new RangedCasterDefinition();
        rangedCasterDefinition.Deserialize(fs);
        movementRestriction = new MovementRestrictionDefinition();
        movementRestriction.Deserialize(fs);
    }
}
