/*
 * Damage buff that halves damage dealt to minion targets and leaves every other target unchanged.
 */
using UnityEngine;

public class ReduceDamageToMinionsBuff : DamageBuff
{
    [SerializeField] AbilityType abilityType;
    private float _damageFalloffPercent = 0.5f;

    public override void ModifyDamage(ref Actor targetActor, ref float damage)
    {
        if (targetActor == null)
            Debug.LogError(">>>ReduceDamageToMinionsBuff: Target Actor is null");

        //logic applies only to target actors of type minion
        if (targetActor is not MinionController) return;

        damage = damage * _damageFalloffPercent;
    }
}
