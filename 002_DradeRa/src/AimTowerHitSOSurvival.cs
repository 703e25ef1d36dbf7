/*
 * Defines the survival tower-hit asset. It carries both a plain tower definition and a tower
 * progression definition next to the survival training and progression variants. Serialize lets
 * the base write first, adds championDamage, then lets each of the six nested parts add its own
 * keys to the shared dictionary. Deserialize recreates each part as a new object and fills it from
 * the same dictionary, in the same sequence.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AimTowerHitSOSurvival", menuName = "Scriptable Objects/AimTowerHitSOSurvival")]
[System.Serializable]
public class AimTowerHitSOSurvival : TrainingParentSO
{ [Header("AimTowerHit")]
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    /// <summary>
    /// The plain tower settings and the progression settings are both stored. They write into the
    /// same dictionary, so their key sets must stay disjoint or Dictionary.Add will throw.
    /// </summary>
    public TowerDefinition towerDefinition;
    public TowerProgressionDefinition towerProgressionDefinition;
    public DummyProgressionDefinition dummyDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;

    /// <summary>
    /// All six nested definitions must be non-null when this runs, since none is checked before
    /// use.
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
        dummyDefinition.Serialize(fs);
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
        // The tower definition is loaded before the progression definition, mirroring the write
        // sequence. Because lookups are by key, the sequence does not affect the values read.
        towerDefinition = new TowerDefinition();
        towerDefinition.Deserialize(fs);
        towerProgressionDefinition = new TowerProgressionDefinition();
        towerProgressionDefinition.Deserialize(fs);
        dummyDefinition = new DummyProgressionDefinition();
        dummyDefinition.Deserialize(fs);

    }

}
