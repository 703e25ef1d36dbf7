/*
 * Serializable enemy settings for a spacing warm-up progression: four FloatLogaritmic values and a
 * percentage. Each FloatLogaritmic saves and restores itself under its own key, and the percentage
 * is stored directly, defaulting to 0 when it is missing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpacingWarmUpEnemyProgresionDefinition : IFSSerializable
{
    public FloatLogaritmic enemyVelocity;
    public FloatLogaritmic intervalTime;
    public FloatLogaritmic minDistanceFromPlayer;
    public FloatLogaritmic maxDistanceFromPlayer;
    /// <summary>
    /// A percentage of the ring width, which SpacingWarmUpEnemyCircles divides by 100 to get its
    /// fade margin.
    /// </summary>
    public float distancePercentageToShowCircles;

    /// <summary>
    /// All four FloatLogaritmic fields must be set before this runs, because each one is called
    /// directly.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        enemyVelocity.Serialize("enemyVelocity",fs);
        intervalTime.Serialize("intervalTime",fs);
        minDistanceFromPlayer.Serialize("minDistanceFromPlayer",fs);
        maxDistanceFromPlayer.Serialize("maxDistanceFromPlayer",fs);
        fs.Add("distancePercentageToShowCircles",distancePercentageToShowCircles);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // Each value is rebuilt from the dictionary rather than updated in place.
        enemyVelocity = new FloatLogaritmic("enemyVelocity",fs);
        intervalTime = new FloatLogaritmic("intervalTime",fs);
        minDistanceFromPlayer = new FloatLogaritmic("minDistanceFromPlayer",fs);
        maxDistanceFromPlayer = new FloatLogaritmic("maxDistanceFromPlayer",fs);
        distancePercentageToShowCircles = FSConverter.ToFloat("distancePercentageToShowCircles",fs,0);
    }
}
