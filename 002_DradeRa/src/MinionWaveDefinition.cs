/*
 * Holds minion wave settings and moves them to and from a flat string-keyed dictionary through the
 * IFSSerializable pair. The base class owns the friend limit and the two visual-time fields. The
 * derived class calls base first and then adds its own two keys, so both sets of keys end up in
 * one dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MinionWaveBaseDefinition : IFSSerializable
{
    public int friendsLimit;
    public float enemyVisualTimeTotal;
    public float enemyVisualTimeOn;

    /// <summary>
    /// Uses Dictionary.Add, so writing into a dictionary that already holds any of these keys
    /// throws ArgumentException, and subclasses need keys distinct from these three.
    /// </summary>
    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("friendsLimit", friendsLimit);
        fs.Add("enemyVisualTimeTotal", enemyVisualTimeTotal);
        fs.Add("enemyVisualTimeOn", enemyVisualTimeOn);
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        friendsLimit = FSConverter.ToInt("friendsLimit", fs, 0, true);
        enemyVisualTimeTotal = FSConverter.ToFloat("enemyVisualTimeTotal", fs, 0f, true);
        enemyVisualTimeOn = FSConverter.ToFloat("enemyVisualTimeOn", fs, 0f, true);
    }
}

[System.Serializable]
public class MinionWaveDefinition : MinionWaveBaseDefinition
{
    public int minionHealth;
    public float wavesFrequency;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);
        fs.Add("minionHealth", minionHealth);
        fs.Add("wavesFrequency", wavesFrequency);
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);
        minionHealth = FSConverter.ToInt("minionHealth", fs, 0, true);
        wavesFrequency = FSConverter.ToFloat("wavesFrequency", fs, 0f, true);
    }
}
