using UnityEngine;

/// <summary>
/// Resolves cast and travel ranges for one casteable by reading its casting data and pawn data.
/// Every accessor tolerates a missing link in that chain and then falls back to zero or a default.
/// </summary>
public class AbilityRangeHandler : ICasteableComponent
{
    protected BaseCasteable _casteable;
    protected CasteableData CasteableData => _casteable != null ? _casteable.CasteableData : null;
    protected CastingDataSO CastingData => CasteableData != null ? CasteableData.castingData : null;
    protected CasteablePawnSO Pawn => CastingData != null ? CastingData.casteablePawnData : null;

    /// <summary>
    /// Only location-cast and targeted abilities have a cast range. Every other ability is measured
    /// by how far its pawn or dash travels.
    /// </summary>
    public bool HasCastRange =>
        CastingData is LocationCastingDataSO || CastingData is TargetedCastingDataSO;

    public bool IsGlobal => Pawn != null && Pawn.IsGlobal;

    public void SetCasteable(BaseCasteable casteable)
    {
        _casteable = casteable;
    }

    /// <summary>
    /// The travel range of a pawn. A global pawn travels from its spawn point along the
    /// firing direction to the map edge, plus half of its lateral extent.
    /// </summary>
    public float GetTravelRange(CasteablePawnData pawnData)
    {
        CasteablePawnSO pawn = pawnData.CasteablePawn;
        if (pawn == null || !pawn.IsGlobal)
        {
            return pawnData.range;
        }

        // A zero direction falls back to the owner's facing, so a pawn spawned without an aim
        // still gets a ray to the map edge.
        Vector3 direction = pawnData.direction != Vector3.zero
            ? pawnData.direction
            : pawnData.owner.transform.forward;

        if (!MapLimits.TryGetExitDistance(pawnData.spawnPosition, direction, out float toExit))
        {
            Debug.LogWarning(
                $">>>{pawn.name}: no EnvironmentBoundsCalculator in scene, "
                + "global pawn falls back to a fixed range.");
        }

        // Example: 20 units to the edge and a lateral extent of 4 gives a travel range of 22.
        return toExit + pawn.GetLateralExtent() / 2f;
    }

    public float GetCastRange()
    {
        // Both ranges are authored in League units and converted to Unity units here, so callers
        // always receive Unity units.
        return CastingData switch
        {
            LocationCastingDataSO locationCastingData =>
                EasingUtil.EspaceLolToUni(locationCastingData.castRange),
            TargetedCastingDataSO targetedCastingData =>
                EasingUtil.EspaceLolToUni(targetedCastingData.targetingRange),
            _ => 0.0f
        };
    }

    /// <summary>
    ///     For targeted/castable skillshots that have a cast-range,
    ///     returns that range. If the skillshot has no direct-cast range,
    ///     it returns the total travel distance of the skillshot.
    /// </summary>
    public float GetRangeToCast()
    {
        if (HasCastRange)
        {
            return GetCastRange();
        }

        return GetTravelDistance();
    }

    /// <summary>
    ///     Range required to impact: the range to cast plus the skillshot's own hit radius.
    /// </summary>
    public float GetRangeToHit()
    {
        // Example: a cast range of 8 plus a hit radius of 0.5 means a target 8.5 units away can
        // still be hit.
        return GetRangeToCast() + GetHitRadius();
    }

    protected virtual float GetTravelDistance()
    {
        // A dash is measured by its own maximum distance, not by any pawn it carries.
        if (CasteableData is AbilityDashDataSO dashData)
        {
            return dashData.MaxDashDistance;
        }

        return Pawn != null ? Pawn.GetAbilityRange() : 0.0f;
    }

    protected virtual float GetHitRadius()
    {
        if (Pawn == null)
        {
            return 0.0f;
        }

        return Pawn.GetHitRadius();
    }

    public IndicatorSize GetPawnIndicatorSize(float extraRange = 0.0f)
    {
        if (Pawn == null)
        {
            return default;
        }

        IndicatorSize size = Pawn.GetIndicatorSize();
        // With a cast range, the indicator's range is set absolutely from the cast range.
        // Otherwise the pawn's own indicator range is extended by extraRange scaled by the range
        // multiplier.
        if (HasCastRange)
        {
            size.range = GetCastRange() + extraRange;
        }
        else
        {
            size.range += extraRange * Pawn.indicatorMultipliers.range;
        }

        return size;
    }

    /// <summary>
    ///     Counterpart of <see cref="GetPawnIndicatorSize"/> for a given current range.
    ///     The width is unchanged; the range is scaled by the pawn's range multiplier.
    /// </summary>
    public IndicatorSize GetPawnIndicatorSizeAtRange(float currentRange)
    {
        if (Pawn == null)
        {
            return default;
        }

        IndicatorSize size = Pawn.GetIndicatorSize();
        size.range = currentRange * Pawn.indicatorMultipliers.range;
        return size;
    }

    public IndicatorSize GetPawnOwnIndicatorSize()
    {
        if (Pawn == null)
        {
            return default;
        }

        // Returns the pawn's indicator size without any cast-range override.
        return Pawn.GetIndicatorSize();
    }
}
