/*
 * Works like the standard last-hit asset, but uses the survival training definition and the
 * progression variants of the idle counter, dummy and minion wave settings. Serialize lets the
 * base write, adds championDamage, then lets each nested definition add its keys to the shared
 * dictionary. Deserialize rebuilds each part as a new object in the same sequence.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AimLastHitSurvivalSO", menuName = "Scriptable Objects/AimLastHitSurvivalSO")]
[System.Serializable]
public class AimLastHitSOSurvival : TrainingParentSO
{ [Header("AimLastHit")]
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public SurvivalDefinition trainingDefinition;
    public IdleCounterProgressionDefinition idleCounterDefinition;
    public DummyProgressionDefinition dummyDefinition;
    public MinionWaveProgressionDefinition minionWaveDefinition;

    /// <summary>
    /// All four nested definitions must be non-null. Because Dictionary.Add rejects duplicate keys,
    /// the progression definitions must not reuse a key that the base or a sibling has written.
    /// </summary>
    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("championDamage", championDamage);
        trainingDefinition.Serialize(fs);
        idleCounterDefinition.Serialize(fs);
        minionWaveDefinition.Serialize(fs);
        dummyDefinition.Serialize(fs);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        championDamage = FSConverter.ToInt("championDamage", fs, 0, true);
        // A new instance is created before each Deserialize call, so nothing from the
        // inspector-assigned objects survives a load.
        trainingDefinition = new SurvivalDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterProgressionDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveProgressionDefinition();
        minionWaveDefinition.Deserialize(fs);
        dummyDefinition = new DummyProgressionDefinition();
        dummyDefinition.Deserialize(fs);

    }

}
