/*
 * Behavior Designer getter that looks up the selected ability on this champion's spell caster and
 * builds an AI aim handler for it against a target champion. The aim handler uses the random range
 * percentage and the skillshot offset read from the inputs. Each missing link in the chain, from
 * controller to caster, ability, target and aim handler, ends the task with Failure at that step.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TooltipAttribute = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskName("Get AimHandler And Ability")]
[TaskCategory("JalteLio/Getters")]
public class GetAimHandlerAndAbility : Action
{
    [Tooltip("This AI's champion controller")]
    [Header("INPUT")]
    [Space(10)]
    public SharedChampionController Controller;

    [Tooltip("Which ability type to select")]
    public SharedAbilityType SelectedAbility;
    public SharedFloat RandomRangePercentage;
    /// <summary>
    /// The logarithmic shared value is turned into a plain float with GetValue() before it reaches
    /// the aim helper.
    /// </summary>
    public SharedFloatLogaritmic SkillshotOffsetArea;
    public SharedChampionController TargetChampionController;

    [Space(10)]

    [Header("OUTPUT")]

    [Space(10)]
    public SharedCasterAimHandler AimHandler;
    public SharedBaseAbility AbilityToCast;
    public override TaskStatus OnUpdate()
    {
        if (Controller == null || Controller.Value == null)
        {
            return TaskStatus.Failure;
        }

        ChampionController championController = Controller.Value;

        if (championController == null)
        {
            return TaskStatus.Failure;
        }

        SpellCasterManager spellCasterManager = championController.SpellCasterManager;

        if (spellCasterManager == null)
        {
            return TaskStatus.Failure;
        }

        BaseAbility ability = spellCasterManager.GetAbility(SelectedAbility.Value);
        if (ability == null)
        {

            return TaskStatus.Failure;
        }

        // The ability is written before the target is checked, so a missing target still updates
        // AbilityToCast while the task reports Failure.
        AbilityToCast.Value = ability;

        if (TargetChampionController == null || TargetChampionController.Value == null)
        {

            return TaskStatus.Failure;
        }

        // AIHelper picks and builds the aim handler from the ability; a null result means no
        // handler fits, and the task fails.
        CasterAimHandler aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(championController, ability, RandomRangePercentage.Value, SkillshotOffsetArea.Value.GetValue(), TargetChampionController.Value);
        if (aimHandler == null)
        {

            return TaskStatus.Failure;
        }

        // AimHandler is written only when every step has succeeded, so after a failure it keeps
        // its previous value.
        AimHandler.Value = aimHandler;

        return TaskStatus.Success;
    }
}
