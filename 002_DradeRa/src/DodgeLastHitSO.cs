/*
 * Defines a dodge-and-last-hit training asset that pairs the standard training, idle counter and
 * minion wave settings with an abilities turret definition. Serialize writes the base, then
 * championDamage, then each nested part into one shared dictionary. Deserialize recreates each
 * part as a new object in the same sequence and lets it read its own keys.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DodgeLastHitSO", menuName = "Scriptable Objects/DodgeLastHitSO")]
[System.Serializable]

public class DodgeLastHitSO : TrainingParentSO
{
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public MinionWaveDefinition minionWaveDefinition;
    public AbilitiesTurretDefinition abilitiesTurretDefinition;

    /// <summary>
    /// The four nested definitions must be assigned. They must use keys distinct from each other
    /// and from the base, because Dictionary.Add throws on a duplicate.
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
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveDefinition();
        minionWaveDefinition.Deserialize(fs);
        // The turret settings are rebuilt from fs alone. Inspector values are discarded because a
        // new instance replaces the field.
        abilitiesTurretDefinition = new AbilitiesTurretDefinition();
        abilitiesTurretDefinition.Deserialize(fs);

    }
}
