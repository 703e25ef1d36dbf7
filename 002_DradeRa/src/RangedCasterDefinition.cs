/*
 * Holds the ranged caster spawn and casting settings and converts them to and from a flat
 * string-keyed dictionary. Serialize writes each scalar under one key and splits each RangeValues
 * pair into separate min and max keys. Deserialize reads those keys back and rebuilds the pairs.
 * Both methods are virtual, so a subclass can add its own keys.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RangedCasterDefinition : IFSSerializable
{
    [Tooltip("The amount of champions that will spawn.")]
    public int enemiesRangedCount;
    public float minDistanceToPlayer;
    public float championsPerSecond;
    public float skillshotOffsetArea;
    public int enemyMovementSpeed;
    public int maxChampionsAlive;
    public RangeValues timeToCast;
    public RangeValues timeToCastIncremental;
    public RangeValues enemiesAttackRange;

    /// <summary>
    /// The three RangeValues fields must be assigned, because their Min and Max are read directly.
    /// </summary>
    public virtual void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("enemiesRangedCount", enemiesRangedCount);
        fs.Add("minDistanceToPlayer", minDistanceToPlayer);

        // Each range becomes two keys. For example, a timeToCast with Min 2 and Max 3 is written
        // as "minTimeToCast" = 2 and "maxTimeToCast" = 3.
        fs.Add("minTimeToCast", timeToCast.Min);
        fs.Add("maxTimeToCast", timeToCast.Max);
        fs.Add("minTimeToCastIncremental", timeToCastIncremental.Min);
        fs.Add("maxTimeToCastIncremental", timeToCastIncremental.Max);
        fs.Add("championMovementSpeed", enemyMovementSpeed);
        fs.Add("championsPerSecond", championsPerSecond);
        fs.Add("championSkillshotOffsetArea", skillshotOffsetArea);
        fs.Add("minChampionAttackRange", enemiesAttackRange.Min);
        fs.Add("maxChampionAttackRange", enemiesAttackRange.Max);
        fs.Add("maxChampionsAlive", maxChampionsAlive);
    }

    /// <summary>
    /// Each key read here matches one written by Serialize, including the renamed champion keys, so
    /// both methods must change together.
    /// </summary>
    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        enemiesRangedCount = FSConverter.ToInt("enemiesRangedCount", fs, 0, true);
        minDistanceToPlayer = FSConverter.ToFloat("minDistanceToPlayer", fs, 0f, true);
        // The range is rebuilt from its two halves in min, max order, matching how Serialize split
        // it.
        timeToCast = new RangeValues(FSConverter.ToFloat("minTimeToCast", fs, 0f, true), FSConverter.ToFloat("maxTimeToCast", fs, 0f, true));
        timeToCastIncremental = new RangeValues(FSConverter.ToFloat("minTimeToCastIncremental", fs, 0f, true), FSConverter.ToFloat("maxTimeToCastIncremental", fs, 0f, true));
        championsPerSecond = FSConverter.ToFloat("championsPerSecond", fs, 0f, true);
        skillshotOffsetArea = FSConverter.ToFloat("championSkillshotOffsetArea", fs, 0f, true);
        enemyMovementSpeed = FSConverter.ToInt("championMovementSpeed", fs, 0, true);
        enemiesAttackRange = new RangeValues(FSConverter.ToFloat("minChampionAttackRange", fs, 0f, true), FSConverter.ToFloat("maxChampionAttackRange", fs, 0f, true));
        maxChampionsAlive = FSConverter.ToInt("maxChampionsAlive", fs, 0, true);
    }
}
