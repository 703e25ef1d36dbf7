/// <summary>
/// Attempts to spawn a notification from a path string; the attempt may spawn nothing.
/// </summary>
public interface INotificationSpawner
{
    void TrySpawnAtPath(string path);
}
