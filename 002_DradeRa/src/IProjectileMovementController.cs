/// <summary>
/// A projectile mover that advances once per Tick call and can be switched on or off.
/// </summary>
public interface IProjectileMovementController
{
    void Tick();
    void SetActiveState(bool newState);
}
