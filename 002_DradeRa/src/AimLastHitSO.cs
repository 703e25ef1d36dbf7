/*
 * Defines a Unity asset that holds the settings for one training setup and converts them to and
 * from a shared string-keyed dictionary. Serialize lets the base class write first, adds
 * championDamage, then asks each nested definition to add its own keys to the same dictionary.
 * Deserialize reads in the same sequence and creates each nested definition fresh before it fills
 * itself from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AimLastHitSO", menuName = "Scriptable Objects/AimLastHitSO")]
[System.Serializable]
public class AimLastHitSO : TrainingParentSO
{ [Header("AimLastHit")]
    [Tooltip("The amount of damage done to the player by the dummy. A attackspeed of 0.7 will do double this damage per second.")]
    public int championDamage;
    public StandardDefinition trainingDefinition;
    public IdleCounterDefinition idleCounterDefinition;
    public DummyDefinition dummyDefinition;
    public MinionWaveDefinition minionWaveDefinition;

    /// <summary>
    /// Every nested definition must be assigned first, because each one is called without a null
    /// check. Dictionary.Add throws on a key that is already present, so the base class and the
    /// four definitions must all write distinct keys.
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
        // Any object assigned in the inspector is replaced here, so the nested values come only
        // from fs and never from the asset's previous state.
        trainingDefinition = new StandardDefinition();
        trainingDefinition.Deserialize(fs);
        idleCounterDefinition = new IdleCounterDefinition();
        idleCounterDefinition.Deserialize(fs);
        minionWaveDefinition = new MinionWaveDefinition();
        minionWaveDefinition.Deserialize(fs);
        dummyDefinition = new DummyDefinition();
        dummyDefinition.Deserialize(fs);

    }

}
