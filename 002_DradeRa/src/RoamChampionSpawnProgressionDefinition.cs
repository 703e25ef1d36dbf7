/*
 * Groups six logarithmic spawn parameters for roaming champions. Each field writes itself into the
 * shared flat dictionary through its own Serialize(name, dictionary). Deserialize rebuilds it with
 * the matching FloatLogaritmic or IntLogaritmic constructor, given the same name.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoamChampionSpawnProgressionDefinition : IFSSerializable
{
    public FloatLogaritmic championsPerSecond;
    public FloatLogaritmic skillshotOffsetArea;
    public IntLogaritmic enemyMovementSpeed;
    public FloatLogaritmic enemyAttackRangeMin;
    public FloatLogaritmic enemyAttackRangeMax;
    public IntLogaritmic maxChampionsAlive;


    /// <summary>
    /// Every field must be assigned before this runs. Keeping each name string identical here and
    /// in Deserialize is what lets the values round-trip.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        championsPerSecond.Serialize("championsPerSecond", fs);
        skillshotOffsetArea.Serialize("skillshotOffsetArea", fs);
        enemyMovementSpeed.Serialize("enemyMovementSpeed", fs);
        enemyAttackRangeMin.Serialize("enemyAttackRangeMin", fs);
        enemyAttackRangeMax.Serialize("enemyAttackRangeMax", fs);
        maxChampionsAlive.Serialize("maxChampionsAlive", fs);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        championsPerSecond = new FloatLogaritmic("championsPerSecond", fs);
        skillshotOffsetArea = new FloatLogaritmic("skillshotOffsetArea", fs);
        enemyMovementSpeed = new IntLogaritmic("enemyMovementSpeed", fs);
        enemyAttackRangeMin = new FloatLogaritmic("enemyAttackRangeMin", fs);
        enemyAttackRangeMax = new FloatLogaritmic("enemyAttackRangeMax", fs);
        maxChampionsAlive = new IntLogaritmic("maxChampionsAlive", fs);
    }
}
