/*
 * Holds the movement and casting settings for a spacing AI and converts them to and from a
 * string-keyed dictionary. Field initializers give defaults when the object is created in code or
 * the inspector. Deserialize overwrites every field from the dictionary and recreates each
 * RangeValues before it reads its own keyed entries. Scalars are stored under single keys, while
 * each range writes itself under a name prefix.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpacingAIDefinition : IFSSerializable
{


    [Header("Movement standard params")]
    [Tooltip("The minimum distance the AI should be from the player.")]
    public float minDistanceToPlayer = 250;

    [Header("Movement fakeout params")]
    public int chanceForFakeOut = 25;
    /// <summary>
    /// Default cast window from 1.5 to 2.5. The range is written through its own Serialize with the
    /// prefix "timeToCast".
    /// </summary>
    public RangeValues timeToCast = new RangeValues(1.5f, 2.5f);

    public float skillshotOffsetArea = 0.1f;
    /// <summary>
    /// Stored under "championMovementSpeed" rather than the field name, sharing that key with the
    /// non-progression ranged caster definition.
    /// </summary>
    public int enemyMovementSpeed = 365;
    public RangeValues movementIntervals = new RangeValues(0.85f, 1.25f);
    public RangeValues timeToStartChasing = new RangeValues(0.5f, 1.5f);
    /// <summary>
    /// A RangeValues built from whole numbers, default 1 to 3, and serialized like the other
    /// ranges.
    /// </summary>
    public RangeValues maxFakeOutsInARow = new RangeValues(1, 3);
    public RangeValues timeToRetreating = new RangeValues(3, 4);
    public RangeValues timeToRetreatingAfterCast = new RangeValues(0.3f, 0.5f);
    public RangeValues enemiesAttackRange = new RangeValues(80, 100);

    /// <summary>
    /// Each RangeValues must be non-null. Their prefixes must differ so that the keys they produce
    /// do not collide in the dictionary.
    /// </summary>
    public virtual void Serialize(Dictionary<string, object> fs)
    {

        // Scalars go first under fixed keys, two of which are renamed: skillshotOffsetArea is
        // stored as "championSkillshotOffsetArea".
        fs.Add("minDistanceToPlayer", minDistanceToPlayer);
        fs.Add("chanceForFakeOut", chanceForFakeOut);
        fs.Add("championMovementSpeed", enemyMovementSpeed);
        fs.Add("championSkillshotOffsetArea", skillshotOffsetArea);
        timeToCast.Serialize("timeToCast", fs);
        movementIntervals.Serialize("movementIntervals", fs);
        timeToStartChasing.Serialize("timeToStartChasing", fs);
        maxFakeOutsInARow.Serialize("maxFakeOutsInARow", fs);
        timeToRetreating.Serialize("timeToRetreating", fs);
        timeToRetreatingAfterCast.Serialize("timeToRetreatingAfterCast", fs);
        enemiesAttackRange.Serialize("enemiesAttackRange", fs);
    }

    /// <summary>
    /// Values come only from fs. The field initializer defaults are overwritten and play no part
    /// after a load.
    /// </summary>
    public virtual void Deserialize(Dictionary<string, object> fs)
    {
        minDistanceToPlayer = FSConverter.ToFloat("minDistanceToPlayer", fs, 0f, true);
        chanceForFakeOut = FSConverter.ToInt("chanceForFakeOut", fs, 0, true);
        skillshotOffsetArea = FSConverter.ToFloat("championSkillshotOffsetArea", fs, 0f, true);
        enemyMovementSpeed = FSConverter.ToInt("championMovementSpeed", fs, 0, true);
        // A new RangeValues replaces the default one before reading, so, for example, the 1.5 to
        // 2.5 default cast window is discarded in favour of the stored values.
        timeToCast = new RangeValues();
        timeToCast.Deserialize("timeToCast", fs);
        movementIntervals = new RangeValues();
        movementIntervals.Deserialize("movementIntervals", fs);
        timeToStartChasing = new RangeValues();
        timeToStartChasing.Deserialize("timeToStartChasing", fs);
        maxFakeOutsInARow = new RangeValues();
        maxFakeOutsInARow.Deserialize("maxFakeOutsInARow", fs);
        timeToRetreating = new RangeValues();
        timeToRetreating.Deserialize("timeToRetreating", fs);
        timeToRetreatingAfterCast = new RangeValues();
        timeToRetreatingAfterCast.Deserialize("timeToRetreatingAfterCast", fs);
        enemiesAttackRange = new RangeValues();
        enemiesAttackRange.Deserialize("enemiesAttackRange", fs);
    }
}
