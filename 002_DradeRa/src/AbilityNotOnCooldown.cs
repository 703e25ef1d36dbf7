/*
 * Behavior-tree condition that picks the ready ability with the longest cast range from a list of
 * ability types. OnStart caches the champion's spell caster manager. OnUpdate walks the list and
 * skips types with no ability or with an ability on cooldown. It writes the winning type and its
 * range to the output variables and succeeds only when it found one.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

[TaskCategory("JalteLio/Ability")]
public class AbilityNotOnCooldown : Conditional
{
    [UnityEngine.Header("Input")] public SharedChampionController ChampionController;
    public SharedAbilityTypeList AbilityTypesToConsider;
    [UnityEngine.Header("Output")] public SharedAbilityType AbilityTypeOutOfCooldown;
    public SharedFloat ReadyAbilityRange;

    private SpellCasterManager _spellCasterManager;


    public override void OnStart()
    {
        _spellCasterManager = ChampionController.Value.SpellCasterManager;
    }

    public override TaskStatus OnUpdate()
    {
        float abilityRangeToConsider = 0;
        AbilityType abilityTypeToConsider = AbilityType.None;


        foreach (var abilityType in AbilityTypesToConsider.Value)
        {
            var ability = _spellCasterManager.GetAbility(abilityType);

            if (ability == null)

                continue;

            if (ability.IsOnCooldown)
                continue;

            // The comparison is strict and starts from 0, so a ready ability with range 0 never
            // wins and a tie keeps the earlier entry. For example, Q at 500 and W at 700, both
            // ready, gives W and 700.
            if (ability.RangeHandler.GetRangeToCast() > abilityRangeToConsider)
            {
                abilityRangeToConsider = ability.RangeHandler.GetRangeToCast();
                abilityTypeToConsider = abilityType;
            }
        }

        if (abilityTypeToConsider != AbilityType.None)
        {
            AbilityTypeOutOfCooldown.Value = abilityTypeToConsider;
            ReadyAbilityRange.Value = abilityRangeToConsider;
            return TaskStatus.Success;
        }

        // Both outputs are cleared on failure so later tasks don't read an earlier tick's pick.
        AbilityTypeOutOfCooldown.Value = AbilityType.None;
        ReadyAbilityRange.Value = 0;
        return TaskStatus.Failure;
    }
}
