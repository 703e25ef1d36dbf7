/// <summary>
/// The IAICaster part of AttackEntityAI: the ability it casts is taken from its own spell caster,
/// as CastAndDieAI does.
/// </summary>
public partial class AttackEntityAI
{
    public void SetInitialAbility(AbilityType aimAbility)
    {
        _abilityToCast = _spellCaster.GetAbility(aimAbility);
    }

    public AbilityType GetInitialAbility()
    {
        return _abilityToCast.AbilityDataSo.abilityType;
    }

    public BaseAbility GetAbilityToCast()
    {
        return _abilityToCast;
    }
}
