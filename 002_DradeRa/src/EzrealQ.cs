/*
 * A skillshot that, on each hit, takes 1.5 seconds off its own cooldown and off the cooldowns of
 * the owner's W, E and R abilities. Awake subscribes RefreshCooldown to the hit event, and Start
 * builds the list of affected abilities once the caster is available.
 * SetAbilityToDontRefreshCooldown unsubscribes RefreshCooldown, so later hits reduce no cooldowns.
 */
using System.Collections.Generic;

public class EzrealQ : AbilitySkillshot
{
    const float SECONDS_TO_REDUCE_ON_HIT = 1.5f;
    List<BaseAbility> _abilitiesToReduceCooldown = new List<BaseAbility>();
    protected override void Awake()
    {
        base.Awake();
        OnAbilityHitEvent += RefreshCooldown;
    }

    protected override void Start()
    {
        base.Start();
        StoreAbilities();
    }

    private void StoreAbilities()
    {
        // The ability always lists itself, even when there is no caster; W, E and R are added only
        // if the caster has them.
        _abilitiesToReduceCooldown.Add(this);
        if (!_spellCaster) return;
        
        BaseAbility abilityToAdd = _spellCaster.GetAbility(AbilityType.AbilityW);
        if(abilityToAdd) _abilitiesToReduceCooldown.Add(abilityToAdd);

        abilityToAdd = _spellCaster.GetAbility(AbilityType.AbilityE);
        if(abilityToAdd) _abilitiesToReduceCooldown.Add(abilityToAdd);
        
        abilityToAdd = _spellCaster.GetAbility(AbilityType.AbilityR);
        if(abilityToAdd) _abilitiesToReduceCooldown.Add(abilityToAdd);
    }

    private void RefreshCooldown()
    {
        foreach (var baseAbility in _abilitiesToReduceCooldown)
        {
            // Every listed ability gets the same fixed reduction, whatever its own cooldown is.
            baseAbility.CooldownHandler.ReduceCooldown(SECONDS_TO_REDUCE_ON_HIT);
        }
    }
    public void SetAbilityToDontRefreshCooldown()
    {
        OnAbilityHitEvent -= RefreshCooldown;
    }
}
