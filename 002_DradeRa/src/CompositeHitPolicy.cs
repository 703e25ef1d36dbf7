/// <summary>
/// Three choices for how stage hits combine: any stage, all stages, or the primary stage only.
/// </summary>
public enum CompositeHitPolicy
{
    AnyStageHits,
    AllStagesHit,
    PrimaryStageOnly,
}
