/// <summary>
/// Classifies the target by Unity tags and tests the result against the requested flags. A Player
/// owner sees Allies-tagged targets as allies, Enemies-tagged ones as enemies, and any other
/// target, itself included, as neither, so nothing matches. Otherwise a Player target is an ally
/// only to an Allies owner, any other target sharing the owner's tag is an ally, and the rest are
/// enemies.
/// </summary>
public static class TargetValidationHelper 
{
    public static bool CheckTeam(Actor owner, Actor target, TargetTeam targetTeam)
    {
        TargetTeam targetTeamCombination = TargetTeam.None;

        if (owner.CompareTag("Player"))
        {
            if (target.CompareTag("Allies"))
            {
                targetTeamCombination |= TargetTeam.Ally;
            }
            else if (target.CompareTag("Enemies"))
            {
                targetTeamCombination |= TargetTeam.Enemy;
            }
        }
        else
        {
            if (target.CompareTag("Player"))
            {
                if (owner.CompareTag("Allies"))
                {
                    targetTeamCombination |= TargetTeam.Ally;
                }
                else
                {
                    targetTeamCombination |= TargetTeam.Enemy;
                }
            }
            else if (owner.CompareTag(target.tag))
            {
                targetTeamCombination |= TargetTeam.Ally;
            }
            else
            {
                targetTeamCombination |= TargetTeam.Enemy;
            }
        }

        return (targetTeamCombination & targetTeam) != 0;
    }
}
