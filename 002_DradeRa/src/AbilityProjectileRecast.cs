/*
 * Skillshot that wires its spawned RecastablePawn: hit and miss go to the hit and miss handlers,
 * reaching the destination enables recast, and the projectile's destruction calls Recast.
 */
using UnityEngine;

public class AbilityProjectileRecast : AbilitySkillshot
{
    protected override void SetPawnCallbacks(ICasteablePawn instantiatedCasteablePawn)
    {
        (instantiatedCasteablePawn as RecastablePawn).OnPawnHitEvent += TriggerOnHitEvent;
        (instantiatedCasteablePawn as RecastablePawn).OnPawnMissedEvent += TriggerOnMissEvent;
        (instantiatedCasteablePawn as RecastablePawn).OnProjectileReachedDestinationEvent += EnableRecast;
        (instantiatedCasteablePawn as RecastablePawn).OnProjectileDestroyedEvent += Recast;
    }
}
