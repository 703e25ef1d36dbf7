/*
 * Behavior Designer getter that works like the random-range version but aims at any actor, not
 * only a champion, and uses fixed aim settings. It gets the selected ability from this champion's
 * spell caster and builds an AI aim handler for the target. The task fails at the first missing
 * controller, caster, ability, target or handler.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TooltipAttribute = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskName("Get Basic AimHandler And Ability")]
[TaskCategory("JalteLio/Getters")]
public class GetAimHandlerAndAbilityBasic : Action
{
    [Space(10)]
    [Header("INPUT")]
    [Tooltip("This AI's champion controller")]
    public SharedChampionController Controller;

    [Tooltip("Which ability type to select")]
    public SharedAbilityType SelectedAbility;
    public SharedActor TargetController;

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

        // As in the other getter, the ability output is set before the target check and stays set
        // even if the task fails later.
        AbilityToCast.Value = ability;

        if (TargetController == null || TargetController.Value == null)
        {
            return TaskStatus.Failure;
        }

        // Fixed values 100 and 0 go where the other getter passes RandomRangePercentage and the
        // skillshot offset.
        CasterAimHandler aimHandler = AIHelper.GetAIAimHandlerBasedOnAbility(championController, ability, 100f, 0f, TargetController.Value);

        if (aimHandler == null)
        {
            return TaskStatus.Failure;
        }

        AimHandler.Value = aimHandler;

        return TaskStatus.Success;
    }
}
