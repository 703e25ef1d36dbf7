/*
 * Scores poking the enemy from range with either a ready ability or an auto attack. It returns 0
 * when neither option is usable or the enemy is out of range. Otherwise it scores by how close the
 * enemy is, adds a flat bonus for the option used, and multiplies by how far its range exceeds the
 * enemy's. The public debug fields record the intermediate values of the last call.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Combat")]
public class PokeUWrapper : Composite
{
    [Space(10f)]
    [Header("Inputs (set by AbilityNotOnCooldown)")]
    public SharedFloat ReadyAbilityRange;
    public SharedFloat MinusOffset;

    [Space(10f)]
    [Header("Required for distance")]
    public SharedChampionController ThisChampionController;
    public SharedChampionController EnemyChampionController;

    [Space(10f)]
    [Header("Debug")]
    public float result;
    public float currentDistance;
    public float effectiveRange;
    public bool usingAbility;
    public bool canAutoAttack;
    public float enemyRange;
    public float rangeAdvantage;
    public float rangeAdvantageMultiplier;

    [Header("Tuning")]
    public SharedFloat AggressionBias = 0.5f;
    public SharedFloat MaxPokeUtility = 1f;
    public SharedFloat AbilityValueBonus = 0.3f;
    public SharedFloat AutoAttackRangeBonus = 0.1f;
    public SharedFloat PreferredRangePercent = 0.7f;

    [Space(10f)]
    [Header("Range Advantage Settings")]
    public SharedFloat RangeAdvantageBonus = 0.15f;
    public SharedFloat MaxRangeAdvantageBonus = 0.4f;

    [Header("Fallback")]
    [Space(10f)]
    public SharedFloat AutoAttackRange = 4f;

    public override float GetUtility()
    {
        ChampionController self = ThisChampionController?.Value;
        ChampionController enemy = EnemyChampionController?.Value;

        if (self == null || enemy == null)
        {
            result = 0f;
            return result;
        }

        // Overwritten on every call from the champion's own attack range, so a value set in the
        // inspector does not survive the first call.
        AutoAttackRange.Value = EasingUtil.EspaceLolToUni(self.GetAttackRange());

        bool hasAbility = ReadyAbilityRange.Value > 0f;
        bool canAttack = true;

        // Attacks count as available unless the current state is StateAttacking and it reports
        // that it cannot attack.
        StateAttacking attackingState = self.GetAState() as StateAttacking;
        if (attackingState != null)
            canAttack = attackingState.CanAttack();

        usingAbility = hasAbility;

        float range;
        if (hasAbility)
        {
            range = ReadyAbilityRange.Value;
        }
        else if (canAttack)
        {
            range = AutoAttackRange.Value;
        }
        else
        {
            result = 0f;
            return result;
        }

        if (range <= 0f)
        {
            result = 0f;
            return result;
        }

        // The offset pulls the usable range in. The floor of 0.01 keeps the division by range
        // below from hitting zero.
        range = Mathf.Max(0.01f, range - MinusOffset.Value);
        effectiveRange = range;

        enemyRange = EasingUtil.EspaceLolToUni(enemy.GetAttackRange());
        // Example: range 6 against enemy range 4 gives an advantage of 2, a bonus of 2 × 0.15 =
        // 0.3 (under the 0.4 cap), and a multiplier of 1.3.
        rangeAdvantage = Mathf.Max(0f, range - enemyRange);
        rangeAdvantageMultiplier = 1f;

        if (rangeAdvantage > 0f)
        {
            float advantageBonus = rangeAdvantage * RangeAdvantageBonus.Value;
            advantageBonus = Mathf.Min(advantageBonus, MaxRangeAdvantageBonus.Value);
            rangeAdvantageMultiplier = 1f + advantageBonus;
        }

        Vector3 selfPosition = self.transform.position;
        Vector3 enemyPosition = enemy.transform.position;
        float distance = Vector3.Distance(selfPosition, enemyPosition);
        currentDistance = distance;

        if (distance > range)
        {
            result = 0f;
            return result;
        }

        float baseUtility = AggressionBias.Value * MaxPokeUtility.Value;
        float rangePercent = distance / range;
        float closeness = 1f - rangePercent;

        // Past the preferred fraction, closeness is cut further, by up to half at the very edge.
        // At 90% of range, closeness 0.1 is scaled by 1 − 0.67 × 0.5 to about 0.067.
        if (rangePercent > PreferredRangePercent.Value)
        {
            float overPreferred = (rangePercent - PreferredRangePercent.Value) / (1f - PreferredRangePercent.Value);
            closeness *= 1f - overPreferred * 0.5f;
        }

        closeness = Mathf.Clamp01(closeness);

        float bonus = hasAbility ? AbilityValueBonus.Value : AutoAttackRangeBonus.Value;
        result = baseUtility * closeness + bonus;
        result *= rangeAdvantageMultiplier;
        // Example with defaults, offset 0, ability range 6, enemy range 4 and distance 3:
        // closeness 0.5 gives 0.5 × 0.5 + 0.3 = 0.55, and times 1.3 that is about 0.72.
        result = Mathf.Min(MaxPokeUtility.Value, result);
        return result;
    }
}
