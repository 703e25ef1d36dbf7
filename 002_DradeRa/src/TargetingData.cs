using System;
using UnityEngine;

/// <summary>
/// The teams and unit types an ability may target. Both fields are flag sets.
/// </summary>
[Serializable]
public struct TargetingData
{
    public TargetRelativeToTeam TargetRelativeToTeam;
    public ActorType ActorType;

    public TargetingData(TargetRelativeToTeam targetRelativeToTeam, ActorType actorType)
    {
        this.TargetRelativeToTeam = targetRelativeToTeam;
        this.ActorType = actorType;
    }
}

public static class TargetValidation
{
    /// <summary>
    /// Returns true if the target is a valid target for the given targeting data.
    /// </summary>
    public static bool IsValidTarget(Team ownerTeam, TargetingData targetingData, Actor targetActor)
    {
        // A target must pass both the team check and the type check.
        return CheckTeam(ownerTeam, targetingData.TargetRelativeToTeam, targetActor)
            && CheckActorType(targetingData.ActorType, targetActor);
    }
    
    private static bool CheckTeam(Team ownerTeam, TargetRelativeToTeam targetRelativeToTeam, Actor targetActor)
    {
        bool sameTeam = ownerTeam == targetActor.Team;
        bool targetAlly = (targetRelativeToTeam & TargetRelativeToTeam.Ally) != 0;
        bool targetEnemy = (targetRelativeToTeam & TargetRelativeToTeam.Enemy) != 0;

        // The owner's own team counts as Ally. Self is not tested here, so the owner passes
        // whenever Ally is set.
        return (sameTeam && targetAlly) || (!sameTeam && targetEnemy);
    }

    private static bool CheckActorType(ActorType affectedTargetType, Actor target)
    {
        // A zero filter matches no actor type.
        return (affectedTargetType & target.ActorDataSo.ActorType) != 0;
    }

    /// <summary>
    /// Determines whether a target is an ally, enemy, or self relative to the actor
    /// that performed the ability.
    /// </summary>
    public static TargetRelativeToTeam GetTargetRelativeToActor(Actor actor, Actor targetActor)
    {
        // The identity check comes first, so the owner reports Self rather than Ally.
        if (actor == targetActor)
        {
            return TargetRelativeToTeam.Self;
        }

        return actor.Team == targetActor.Team
            ? TargetRelativeToTeam.Ally
            : TargetRelativeToTeam.Enemy;
    }
}
