/*
 * Aims a projectile by passing its travel time as the hit time. The destination is therefore
 * looked up that far ahead, and the range check is the straight-line distance between caster and
 * target.
 */
using UnityEngine;

public class ProjectileAimHandler : CasterAimHandler
{
    public ProjectileAimHandler(ChampionController championController, Actor targetController, float projectileTravellingTime, float projectileRange, Vector3 randomDirection = default) : base(championController, targetController, projectileTravellingTime, projectileRange, randomDirection)
    {
    }

    public override bool CheckTargetIsInRange()
    {
        if (_targetChampionController == null)
        {
            return false;
        }
        
        return Vector3.Distance(_championController.transform.position,_targetChampionController.transform.position) < _abilityRange;
    }
}
