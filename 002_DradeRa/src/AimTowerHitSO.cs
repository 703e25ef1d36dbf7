/*
 * Defines the tower-hit variant of the standard training asset. It adds a tower definition to the
 * idle counter, dummy and minion wave parts, and each part writes itself into, or reads itself
 * from, one shared dictionary after the base class does. Serialize and Deserialize visit the parts
 * in the same sequence: training, idle counter, minion wave, tower, dummy.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AimTowerHitSO", menuName = "Scriptable Objects/AimTowerHitSO")]
[System.Serializable]
public class AimTowerHitSO : TrainingParentSO
{ [Header("AimTowerHit")]
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public TowerDefinition towerDefinition;
    public DummyDefinition dummyDefinition;
    public MinionWaveDefinition minionWaveDefinition;

    /// <summary>
    /// Each nested definition must be assigned before this is called. Their keys must not overlap,
    /// because Dictionary.Add throws on a repeated key.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("championDamage", championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        towerDefinition.Serialize(fs);
        dummyDefinition.Serialize(fs);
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
        // The tower settings are rebuilt as a new object, like the other parts, so a load fully
        // replaces what the inspector held.
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);

        dummyDefinition = new DummyDefinition();
        dummyDefinition.Deserialize(fs);

    }

}
