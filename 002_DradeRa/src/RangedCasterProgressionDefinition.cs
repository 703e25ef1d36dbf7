/*
 * Holds the progression form of the ranged caster settings. Cast times, speed and skillshot offset
 * are logarithmic wrappers, while the caster count, minimum distance and attack range stay fixed.
 * Serialize writes plain values directly and lets each wrapper write itself under a key.
 * Deserialize reads the plain values and constructs each wrapper from the same key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RangedCasterProgressionDefinition : IFSSerializable
{
    [Tooltip("The amount of champions that will spawn.")]
    public int enemiesRangedCount;

    public float minDistanceToPlayer;
    /// <summary>
    /// The attack range is stored under "minEnemiesAttackRange" and "maxEnemiesAttackRange". These
    /// are different keys from the non-progression ranged caster definition, so the two formats do
    /// not read each other's range.
    /// </summary>
    public RangeValues enemiesAttackRange;
    /// <summary>
    /// Minimum and maximum cast time are two independent wrappers rather than one RangeValues pair.
    /// </summary>
    public FloatLogaritmic minTimeToCast;
    public FloatLogaritmic maxTimeToCast;
    public IntLogaritmic rangedSpeed;
    public FloatLogaritmic skillshotOffsetArea;

    /// <summary>
    /// Unlike the non-progression version, these methods are not virtual. Every wrapper and the
    /// range must be assigned before this is called.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("enemiesRangedCount", enemiesRangedCount);
        fs.Add("minDistanceToPlayer", minDistanceToPlayer);
        fs.Add("minEnemiesAttackRange", enemiesAttackRange.Min);
        fs.Add("maxEnemiesAttackRange", enemiesAttackRange.Max);
        minTimeToCast.Serialize("minTimeToCast", fs);
        maxTimeToCast.Serialize("maxTimeToCast", fs);
        rangedSpeed.Serialize("rangedSpeed", fs);
        skillshotOffsetArea.Serialize("skillshotOffsetArea", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        enemiesRangedCount = FSConverter.ToInt("enemiesRangedCount", fs, 0, true);
        minDistanceToPlayer = FSConverter.ToFloat("minDistanceToPlayer", fs, 0f, true);
        enemiesAttackRange = new RangeValues(FSConverter.ToFloat("minEnemiesAttackRange", fs, 0f, true), FSConverter.ToFloat("maxEnemiesAttackRange", fs, 0f, true));
        // Each wrapper is created from the same key string that Serialize passed to it.
        minTimeToCast = new FloatLogaritmic("minTimeToCast", fs);
        maxTimeToCast = new FloatLogaritmic("maxTimeToCast", fs);
        rangedSpeed = new IntLogaritmic("rangedSpeed", fs);
        skillshotOffsetArea = new FloatLogaritmic("skillshotOffsetArea", fs);
    }
}
