/// <summary>
/// Gives a projectile hit handler the pawn data it works with.
/// </summary>
public interface IProjectileActorHitHandler
{
    void SetProjectileData(CasteablePawnData casteablePawnData);
}
