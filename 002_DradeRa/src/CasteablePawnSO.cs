using UnityEngine;

/// <summary>
/// Base data for all pawn types.
/// To add a new pawn type: subclass this SO and override the methods your pawn uses.
/// </summary>
public class CasteablePawnSO : ScriptableObject
{
    public PawnSpawnPositionEnum PawnSpawnPositionType;
    public PawnTargetEnum PawnTargetType;

    public SoundEffects SpawnEffects;
    public VisualSoundEffects HitEffects;
    const float DEFAULT_INDICATOR_MULTIPLIER_WIDTH = 1.65f;
    public Vector3 SpawnOffset = Vector3.zero;

    public GameObject PawnPrefab;
    public GameObject PawnIndicationPrefab;
    public bool ResizeIndicator;
    private const float DEFAULT_AFTER_HIT_FADE_DURATION = 1.5f;
    /// <summary>
    /// Defaults to 1.5 seconds.
    /// </summary>
    public float AfterHitFadeDuration = DEFAULT_AFTER_HIT_FADE_DURATION;

    public bool RangeAtMouse;
    /// <summary>
    /// The default multipliers are 1.65 for width and 1 for range. Subclasses multiply their
    /// extents by these in GetIndicatorSize.
    /// </summary>
    public IndicatorSize indicatorMultipliers = new IndicatorSize(DEFAULT_INDICATOR_MULTIPLIER_WIDTH, 1f);

    /// <summary>
    /// True when the pawn is global. False unless a pawn type overrides it.
    /// </summary>
    public virtual bool IsGlobal => false;

    /// <summary>
    /// The base returns 0, and only pawn types that override it report a range.
    /// </summary>
    public virtual float GetAbilityRange()
    {
        return 0;
    }

    public virtual float GetLateralExtent()
    {
        return 0;
    }

    public virtual float GetHitRadius()
    {
        return 0;
    }

    public virtual IndicatorSize GetIndicatorSize()
    {
        // Pawn types that don't override this get a default IndicatorSize.
        return new IndicatorSize();
    }
}
