/// <summary>
/// Projectile states; Travelling is the default, 0, and BeingDestroyed follows it.
/// </summary>
public enum ProjectileState
{
    Travelling,
    BeingDestroyed
}
