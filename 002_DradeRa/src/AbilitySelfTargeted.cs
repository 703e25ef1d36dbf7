using System.Collections.Generic;

/// <summary>
/// An ability which affects to the caster.
/// </summary>
public class AbilitySelfTargeted : BaseAbility
{
    public override void InitializeAbilityIndicators(float extraRange = 0)
    {
    }

    public override void UpdateAbilityIndicators()
    {
    }

    public override void Execute(CastData castData)
    {
        // The effects are copied so the receiver cannot change this ability's own list.
        Owner.ReceiveAbility(Owner, new List<IEffect>(Effects));
    }
}
