/// <summary>
/// Keeps per-actor targeting rules. ActorInGameStatus gives each actor a TargetabilityStatus flag,
/// and ActorsTargetValidation holds three static ActorTargetValidation masks, one each for Player,
/// Monster and Minion, that list which ActorType bits a target may carry. A target passes
/// CheckActorType when its type shares at least one bit with the mask. Being static, a mask set in
/// one scene persists until SetActorValidation or ResetActorValidation changes it.
/// </summary>
public class ActorInGameStatus
{
    public TargetabilityStatus TargetableStatus = new TargetabilityStatus();
}
public static class ActorsTargetValidation
{
    public static void ResetActorValidation()
    {
        Player.ResetActorValidation();
        Monster.ResetActorValidation();
        Minion.ResetActorValidation();
    }

    public static ActorTargetValidation Player = new ActorTargetValidation();
    public static ActorTargetValidation Monster = new ActorTargetValidation();
    public static ActorTargetValidation Minion = new ActorTargetValidation();

}

public class ActorTargetValidation
{
    /// <summary>
    /// Each of Player, Monster and Minion keeps its own mask.
    /// </summary>
    public ActorType validTargetTypes = ActorType.Minion | ActorType.Champion | ActorType.Tower | ActorType.Monster;

    public bool CheckActorType(Actor target)
    {
        // Passes when any bit overlaps; for example, a mask of Minion | Monster checked against a
        // Champion gives zero, so the result is false.
        return (validTargetTypes & target.ActorDataSo.ActorType) != 0;
    }

    public void SetActorValidation(ActorType targetType)
    {
        validTargetTypes = targetType;
    }
    
    public ActorType GetActorValidation()
    {
        return validTargetTypes;
    }
    
    public void ResetActorValidation()
    {
        // Reset writes ActorType.Any, not the four-type value the field starts with.
        validTargetTypes = ActorType.Any;
    }
}

public class TargetabilityStatus
{
    /// <summary>
    /// Holds the enum's default value until SetTargetable or SetUntargetable is first called.
    /// </summary>
    private TargetabilityState _targetableState;

    public void SetTargetable()
    {
        _targetableState = TargetabilityState.Targetable;
    }

    public void SetUntargetable()
    {
        _targetableState = TargetabilityState.Untargetable;
    }

    public TargetabilityState GetTargetableState()
    {
        return _targetableState;
    }

    public bool IsTargetableState()
    {
        return _targetableState == TargetabilityState.Targetable;
    }
}
