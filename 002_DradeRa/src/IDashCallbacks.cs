/// <summary>
/// Dash lifecycle hooks: start, progress as a normalized float, normal finish and interruption.
/// </summary>
public interface IDashCallbacks
{
    void OnDashStarted();
    void OnDashProgressed(float normalizedProgress);
    void OnDashFinished();
    void OnDashInterrupted();
}
