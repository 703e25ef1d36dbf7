/// <summary>
/// Release stages in order Dev = 0, Beta = 1, Live = 2, so an unset value reads as Dev.
/// </summary>
public enum ReleaseStage
{
    Dev,
    Beta,
    Live,
}
