/*
 * Scans the target champion's spell caster for any ability that is not on cooldown and succeeds at
 * the first one found.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class TargetHasCooldowns : Conditional
{
    public SharedChampionController TargetChampion;

    /// <summary>
    /// Succeeds when the target has an ability off cooldown, else fails.
    /// </summary>
    public override TaskStatus OnUpdate()
    {
        var targetHasReadyAbility = HasReadyAbility(TargetChampion.Value.SpellCasterManager);
        return targetHasReadyAbility ? TaskStatus.Success : TaskStatus.Failure;
    }

    bool HasReadyAbility(SpellCasterManager casterManager)
    {
        // A champion without a caster manager counts as having nothing ready.
        if (casterManager == null)
            return false;

        foreach (var pair in casterManager.GetAllAbilities())
        {
            var ability = pair;
            // Null entries are skipped, and an empty ability list fails.
            if (ability != null && ability.IsOnCooldown == false)
            {
                return true;
            }
        }

        return false;
    }
}
