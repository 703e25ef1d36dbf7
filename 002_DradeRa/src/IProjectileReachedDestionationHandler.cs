/// <summary>
/// Called when a projectile reaches its destination.
/// </summary>
public interface IProjectileReachedDestionationHandler
{
    void ReachedDestination();
}
