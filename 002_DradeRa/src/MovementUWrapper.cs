/*
 * Scores repositioning as a sum of four parts. They are BaseUtility, a fixed boost when the enemy
 * is within DistanceForAlarm, a capped boost per current attacker, and a penalty that builds while
 * the bot stays outside SafeBox. The penalty is the only state kept between calls. It grows with
 * the time since the previous GetUtility call and resets to zero once the bot is back in the box.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class MovementUWrapper : Composite
{
    public SharedChampionController ThisController;
    public SharedChampionController EnemyController;
    public SharedOrientedBox2D SafeBox;

    public float _resultUtility;

    [Space(10f)]
    public float BaseUtility = 0.5f;
    public readonly float DistanceForAlarm = 5f;
    public readonly float AlarmUtilityBoost = 0.15f;

    [Header("Out of Safe Zone Settings")]
    [Space(10f)]
    public float MaxOutOfZoneUtilityPenalty = 0.3f;
    public float OutOfZoneUtilityGrowthRate = 0.1f;

    [Space(10f)]
    public float UtilityPerAttacker = 0.1f;
    public float MaxAttackerBoost = 0.5f;

    private float _accumulatedOutOfZoneUtility;
    private float _lastUpdateTime;

    private Transform MyTransform => ThisController.Value.transform;

    private Transform EnemyTransform => EnemyController.Value.transform;

    public override float GetUtility()
    {
        _resultUtility = BaseUtility;

        if (EnemyController.Value != null && Vector3.Distance(MyTransform.position, EnemyTransform.position) < DistanceForAlarm)
            _resultUtility += AlarmUtilityBoost;

        bool insideZone = false;
        // A missing box counts as being outside, so the penalty keeps growing.
        if (SafeBox.Value != null)
            insideZone = SafeBox.Value.Contains(MyTransform.position);

        float now = Time.time;
        // On the first call _lastUpdateTime is 0, so the delta spans all game time so far; the cap
        // below bounds its effect.
        float deltaTime = now - _lastUpdateTime;

        if (!insideZone)
        {
            _accumulatedOutOfZoneUtility += OutOfZoneUtilityGrowthRate * deltaTime;
            _accumulatedOutOfZoneUtility = Mathf.Min(_accumulatedOutOfZoneUtility, MaxOutOfZoneUtilityPenalty);
        }
        else
        {
            _accumulatedOutOfZoneUtility = 0f;
        }

        if (ThisController.Value != null)
        {
            int attackerCount = ThisController.Value.attackers.Count;
            if (attackerCount > 0)
            {
                float attackerBoost = attackerCount * UtilityPerAttacker;
                attackerBoost = Mathf.Min(attackerBoost, MaxAttackerBoost);
                _resultUtility += attackerBoost;
            }
        }

        _lastUpdateTime = now;
        _resultUtility += _accumulatedOutOfZoneUtility;
        // Example with defaults: an enemy 3 units away, two attackers and 2 s outside give 0.5 +
        // 0.15 + 0.2 + 0.2 = 1.05. The result is not clamped to 1.
        return _resultUtility;
    }

    public override void OnDrawGizmos()
    {
        if (ThisController.Value == null)
            return;

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(MyTransform.position, DistanceForAlarm);
    }
}
