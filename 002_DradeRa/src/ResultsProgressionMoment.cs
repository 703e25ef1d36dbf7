/// <summary>
/// Progression moments with None as value 0, the default for unset fields.
/// </summary>
public enum ResultsProgressionMoment
{
    None,
    LevelUnlock,
    RankUp,
    Progress,
    Move,
}
