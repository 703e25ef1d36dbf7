using System;

/// <summary>
/// True while the owning champion's Q ability is in rocket mode.
/// </summary>
[System.Serializable]
public class JinxRocketMode : IActorCondition
{
    public bool Evaluate(Actor owner)
    {
        // Non-champions, or champions whose Q is not a JinxQ, evaluate to false.
        JinxQ ability = owner is ChampionController champion
                            ? champion.SpellCasterManager?.GetAbility(AbilityType.AbilityQ) as JinxQ
                            : null;

        // Unity's bool conversion also treats a destroyed ability as false.
        return ability && ability.RocketMode;
    }
}
