/// <summary>
/// AI caster contract: set or read its initial AbilityType, and supply the ability to cast.
/// </summary>
public interface IAICaster
{
    void SetInitialAbility(AbilityType aimAbility);
    AbilityType GetInitialAbility();
    BaseAbility GetAbilityToCast();
}
