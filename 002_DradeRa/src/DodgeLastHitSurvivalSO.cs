/*
 * Defines the survival counterpart of the dodge last-hit asset, using the survival training
 * definition and the progression variants of the idle counter, minion wave and abilities turret
 * settings. Serialize appends the base keys, championDamage and each nested part's keys to a
 * shared dictionary. Deserialize builds each part anew in the same sequence and lets it read from
 * that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DodgeLastHitSurvivalSO", menuName = "Scriptable Objects/DodgeLastHitSurvivalSO")]
[System.Serializable]

public class DodgeLastHitSurvivalSO : TrainingParentSO
{
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;
    public AbilitiesTurretProgressionDefinition abilitiesTurretDefinition;

    /// <summary>
    /// None of the nested definitions is null-checked, so each must be assigned. Their keys must
    /// stay unique across the whole dictionary, because Dictionary.Add rejects repeats.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("championDamage", championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        abilitiesTurretDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt("championDamage", fs, 0, true);
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterProgressionDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveProgressionDefinition();
        minionWaveDefinition.Deserialize(fs);
        // A fresh progression object replaces the inspector one, so the turret settings come only
        // from fs.
        abilitiesTurretDefinition = new AbilitiesTurretProgressionDefinition();
        abilitiesTurretDefinition.Deserialize(fs);

    }
}
