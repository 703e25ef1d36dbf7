/*
 * Defines the survival dodge tower-hit asset. It holds a plain tower definition and a tower
 * progression definition alongside the survival training, idle counter, minion wave and turret
 * progression settings. Serialize has the base and each nested part add keys to one shared
 * dictionary, with championDamage written directly. Deserialize recreates each part in the same
 * sequence and fills it from that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DodgeTowerHitSOSurvival", menuName = "Scriptable Objects/DodgeTowerHitSOSurvival")]
[System.Serializable]
public class DodgeTowerHitSOSurvival : TrainingParentSO
{ [Header("DodgeTowerHit")]
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;
    /// <summary>
    /// The tower settings are kept both as a plain definition and as a progression definition. Both
    /// serialize into the same dictionary, so their key sets must not overlap.
    /// </summary>
    public TowerDefinition towerDefinition;
    public TowerProgressionDefinition towerProgressionDefinition;
    public AbilitiesTurretProgressionDefinition abilitiesTurretDefinition;

    /// <summary>
    /// Each of the six nested definitions must be assigned beforehand, because none is checked for
    /// null before its Serialize call.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("championDamage", championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        towerDefinition.Serialize(fs);
        towerProgressionDefinition.Serialize(fs);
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
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);
        // The progression tower settings are rebuilt right after the plain ones. Since reads are
        // by key, changing this sequence would not change the result.
        towerProgressionDefinition = new TowerProgressionDefinition();
        towerProgressionDefinition.Deserialize(fs);
        abilitiesTurretDefinition = new AbilitiesTurretProgressionDefinition();
        abilitiesTurretDefinition.Deserialize(fs);

    }

}
