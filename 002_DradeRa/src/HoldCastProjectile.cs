using UnityEngine;

/// <summary>
/// Locks the caster while the persistent projectile is being cast,
/// allowing the champion to act again only after the projectile is destroyed.
/// </summary>
[RequireComponent(typeof(Projectile))]
public class HoldCastProjectile : MonoBehaviour
{
    private Projectile projectile;
    private bool canAct;

    /// <summary>
    /// The caster is locked when this starts. Only the projectile's destroyed event lifts the lock.
    /// </summary>
    void Start()
    {
        projectile = GetComponent<Projectile>();
        projectile.OnProjectileDestroyedEvent += LetChampionAct;
        
        canAct = false;
        projectile.CasteablePawnData.owner.canAttack = false;
        projectile.CasteablePawnData.owner.StatesLockout.CanFlash = false;
        projectile.CasteablePawnData.owner.StatesLockout.CanCastOtherSpells = false;
    }

    public void LetChampionAct()
    {
        // The cast animation is exited before attacking, flashing and other spells are allowed
        // again.
        projectile.CasteablePawnData.owner.AnimatorController.TriggerParameter("ExitCast");
        canAct = true;
        projectile.CasteablePawnData.owner.canAttack = true;
        projectile.CasteablePawnData.owner.StatesLockout.CanFlash = true;
        projectile.CasteablePawnData.owner.StatesLockout.CanCastOtherSpells = true;
    }

    void Update()
    {
        // Movement is stopped every frame until the lock lifts. This is skipped once there is no
        // owner.
        if (!canAct && projectile.CasteablePawnData.owner != null)
        {
            projectile.CasteablePawnData.owner.ForceStopMovement();
        }
    }    
}
