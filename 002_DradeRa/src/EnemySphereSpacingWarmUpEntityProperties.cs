/*
 * Carries the settings for one warm-up enemy sphere and hands them to that entity's components in
 * SetEntityProperties. Speed and interval time go to SpacingWarmUpEnemyMovement. The two player
 * distances, the circle-display percentage and the player transform go to
 * SpacingWarmUpEnemyCircles.
 */
using UnityEngine;

public class EnemySphereSpacingWarmUpEntityProperties : IEntityProperties
{
    private FloatLogaritmic _speed;
    private FloatLogaritmic _intervalTime;
    private FloatLogaritmic _minDistanceFromPlayer;
    private FloatLogaritmic _maxDistanceFromPlayer;
    private float _distancePercentageToShowCircles;

    private Transform _player;

    public EnemySphereSpacingWarmUpEntityProperties(FloatLogaritmic speed, FloatLogaritmic intervalTime, FloatLogaritmic minDistanceFromPlayer, FloatLogaritmic maxDistanceFromPlayer, float distanceToShowCircles, Transform player)
    {
        _speed = speed;
        _intervalTime = intervalTime;
        _minDistanceFromPlayer = minDistanceFromPlayer;
        _maxDistanceFromPlayer = maxDistanceFromPlayer;
        _distancePercentageToShowCircles = distanceToShowCircles;
        _player = player;
    }

    /// <summary>
    /// Both components must already be on the entity, because Unity's GetComponent returns null
    /// when one is missing and the Initialize call on it then throws.
    /// </summary>
    public void SetEntityProperties(GameObject entity)
    {
        entity.GetComponent<SpacingWarmUpEnemyMovement>().Initialize(_speed, _intervalTime);
        entity.GetComponent<SpacingWarmUpEnemyCircles>().Initialize(_minDistanceFromPlayer, _maxDistanceFromPlayer, _distancePercentageToShowCircles, _player);
    }
}
