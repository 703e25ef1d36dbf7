/// <summary>
/// Three cast origins; OriginalCast is 0, the default for unset fields.
/// </summary>
public enum StageCastOrigin
{
    OriginalCast,
    CasterCurrentPosition,
    StageHitTarget
}
