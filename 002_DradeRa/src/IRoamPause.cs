/// <summary>
/// Reports whether roaming is currently paused.
/// </summary>
public interface IRoamPause
{
    bool IsPaused();
}
