using System;

/// <summary>
/// True while the owning champion's passive is armed.
/// </summary>
[System.Serializable]
public class LucianPassiveArmed : IActorCondition
{
    public bool Evaluate(Actor owner)
    {
        // The result is false for non-champions and for any other passive type.
        LucianPassive passive = (owner as ChampionController)?.Passive as LucianPassive;

        return passive && passive.IsArmed;
    }
}
