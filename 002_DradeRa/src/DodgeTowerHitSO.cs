/*
 * Defines the standard dodge tower-hit training asset, combining training, idle counter, minion
 * wave, tower and abilities turret definitions. Serialize writes the base first, then
 * championDamage, then each nested part into the same dictionary. Deserialize reads in the same
 * sequence, creating every nested part as a new object before it fills itself.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DodgeTowerHitSO", menuName = "Scriptable Objects/DodgeTowerHitSO")]
[System.Serializable]
public class DodgeTowerHitSO : TrainingParentSO
{ [Header("DodgeTowerHit")]
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public MinionWaveDefinition minionWaveDefinition;
    public TowerDefinition towerDefinition;
    public AbilitiesTurretDefinition abilitiesTurretDefinition;

    /// <summary>
    /// All five nested definitions must be non-null. Because they share one dictionary and
    /// Dictionary.Add throws on a repeated key, no two parts may write the same key.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("championDamage", championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        towerDefinition.Serialize(fs);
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
        // New instances replace the inspector-assigned objects, so after a load every nested value
        // reflects fs.
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);
        abilitiesTurretDefinition = new AbilitiesTurretDefinition();
        abilitiesTurretDefinition.Deserialize(fs);

    }

}
