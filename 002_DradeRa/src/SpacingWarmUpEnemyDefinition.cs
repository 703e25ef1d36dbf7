/*
 * Holds five float settings for a warm-up enemy: velocity, direction-change time, a band of
 * distance from the player and a percentage threshold for showing circles. Each setting is written
 * and read under a key equal to its field name.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpacingWarmUpEnemyDefinition : IFSSerializable
{
    public float enemyVelocity;
    public float timeToChangeDirection;

    public float minDistanceFromPlayer;
    public float maxDistanceFromPlayer;

    public float distancePercentageToShowCircles;



    /// <summary>
    /// Dictionary.Add throws if any of these keys is already present.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        fs.Add("enemyVelocity", enemyVelocity);
        fs.Add("timeToChangeDirection", timeToChangeDirection);
        fs.Add("minDistanceFromPlayer", minDistanceFromPlayer);
        fs.Add("maxDistanceFromPlayer", maxDistanceFromPlayer);
        fs.Add("distancePercentageToShowCircles", distancePercentageToShowCircles);

    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        // Each read passes 0 as the default argument, and the min and max distances are kept as
        // read.
        enemyVelocity = FSConverter.ToFloat("enemyVelocity", fs, 0f, true);
        timeToChangeDirection = FSConverter.ToFloat("timeToChangeDirection", fs, 0f, true);
        minDistanceFromPlayer = FSConverter.ToFloat("minDistanceFromPlayer", fs, 0f, true);
        maxDistanceFromPlayer = FSConverter.ToFloat("maxDistanceFromPlayer", fs, 0f, true);
        distancePercentageToShowCircles = FSConverter.ToFloat("distancePercentageToShowCircles", fs, 0f, true);
    }
}
