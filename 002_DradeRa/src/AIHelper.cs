using UnityEngine;

/// <summary>
/// Shared aiming helpers of the caster AIs: which aim handler suits an ability, its reach, the
/// channel time a charged ability needs, and where a target will stand after a given time.
/// </summary>
public static class AIHelper
{
    /// <summary>
    /// Builds the aim handler for an ability. The range is given as a percentage of the ability's
    /// cast range (100 casts at full range), and the aim is shifted by a random offset inside a
    /// circle of radius skillshotOffsetArea. Charged abilities get a RangeOverTimeAimHandler with
    /// the channel time that reaches that percentage, projectiles a ProjectileAimHandler that leads
    /// the target by cast and travel time, everything else an InstantAimHandler. A null target
    /// means the player champion.
    /// </summary>
    public static CasterAimHandler GetAIAimHandlerBasedOnAbility(ChampionController caster, BaseAbility ability,
        float rangePercentage, float skillshotOffsetArea, Actor target = null)
    {
        Vector2 offset = Random.insideUnitCircle * skillshotOffsetArea;
        Vector3 randomDirectionOffset = new Vector3(offset.x, 0f, offset.y);
        float castTime = ability.GetCastTime();

        if (ability.ChannelBeforeCast is ChannelChargeRange chargeRange && chargeRange.ChannelGrowthOverTimeData != null)
        {
            ChannelGrowthOverTimeData growth = chargeRange.ChannelGrowthOverTimeData;
            float chargedRange = EasingUtil.EspaceLolToUni(growth.maxGrowth * rangePercentage / 100f);
            float channelTime = GetChargedAbilityChannelTimeFromPercentage(ability, rangePercentage);
            return new RangeOverTimeAimHandler(caster, target, castTime + GetTravelTime(ability, chargedRange), chargedRange,
                randomDirectionOffset, channelTime);
        }

        float range = GetAbilityRange(ability) * rangePercentage / 100f;

        if (ability.CasteableData.castingData.casteablePawnData is ProjectilePawnSO)
        {
            return new ProjectileAimHandler(caster, target, castTime + GetTravelTime(ability, range), range, randomDirectionOffset);
        }

        return new InstantAimHandler(caster, target, range, randomDirectionOffset);
    }

    /// <summary>
    /// The range the ability is cast from, in Unity units.
    /// </summary>
    public static float GetAbilityRange(BaseAbility ability)
    {
        return ability.RangeHandler.GetRangeToCast();
    }

    /// <summary>
    /// Seconds a charged ability must channel to grow to the given percentage of its maximum
    /// range; 0 for an ability that does not charge. Percentages below the starting size need no
    /// channel and those above the maximum need the full growth time.
    /// </summary>
    public static float GetChargedAbilityChannelTimeFromPercentage(BaseAbility ability, float rangePercentage)
    {
        if (!(ability.ChannelBeforeCast is ChannelChargeRange chargeRange) || chargeRange.ChannelGrowthOverTimeData == null)
        {
            return 0f;
        }

        ChannelGrowthOverTimeData growth = chargeRange.ChannelGrowthOverTimeData;
        float wantedSize = growth.maxGrowth * rangePercentage / 100f;
        // Example: growing from 700 to 1400 in 1.5 s, 75% (1050) takes half the time, 0.75 s.
        return Mathf.InverseLerp(growth.minGrowth, growth.maxGrowth, wantedSize) * growth.maxGrowthTime;
    }

    /// <summary>
    /// Where the target will stand after the given seconds: it keeps walking toward its
    /// destination at its speed and stops there. A target that is not walking stays where it is.
    /// </summary>
    public static Vector3 GetTargetFuturePosition(ChampionController caster, Actor target, float time)
    {
        Vector3 position = target.transform.position;
        if (time <= 0f || !target.Pathfinder || !target.Pathfinder.IsMoving())
        {
            return position;
        }

        Vector3 toDestination = target.Pathfinder.GetDestination() - position;
        toDestination.y = 0f;
        float distance = Mathf.Min(target.GetSpeedInUnityUnits() * time, toDestination.magnitude);
        return position + toDestination.normalized * distance;
    }

    /// <summary>
    /// Seconds a projectile needs to cover the distance; 0 for abilities without one.
    /// </summary>
    private static float GetTravelTime(BaseAbility ability, float distance)
    {
        if (!(ability.CasteableData.castingData.casteablePawnData is ProjectilePawnSO projectile))
        {
            return 0f;
        }

        float speed = EasingUtil.EspaceLolToUni(projectile.ProjectileProperties.projectileSpeedOutgoing);
        return speed > 0f ? distance / speed : 0f;
    }
}
