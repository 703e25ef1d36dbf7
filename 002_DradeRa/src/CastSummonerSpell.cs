/*
 * Behavior Designer action that gets a summoner spell from the factory for the controller's
 * caster, then starts and casts it at once within OnStart. The cast goes from this task's own
 * transform to the target transform, if there is one, with the target entity attached; OnUpdate
 * then reports Success right away, so the task never waits for the spell.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using TooltipAttribute = BehaviorDesigner.Runtime.Tasks.TooltipAttribute;

[TaskName("Cast Summoner Spell")]
[TaskCategory("JalteLio/Combat")]
public class CastSummonerSpell : Action
{
    [Tooltip("Spell to cast")]
    public SpellType spellType;
    [Tooltip("Champion Controller")]
    public SharedChampionController SelfController;
    [Tooltip("Target position, if spell requires one")]
    public SharedTransform targetTransform;
    [Tooltip("Target entity, if spell requires one")]
    public SharedActor targetEntity;
    public override void OnStart()
    {
       var spell = SummonerSpellFactory.GetSummonerSpell(SelfController.Value.SpellCasterManager, spellType);
        CastData castData;
        // With no target transform, or one whose Value is null, Vector3.zero is passed as the
        // target position.
        if (targetTransform != null && targetTransform.Value != null)
            castData = new CastData(transform.position, targetTransform.Value.position, targetEntity.Value);
        else
           castData = new CastData(transform.position, Vector3.zero, targetEntity.Value);
        // StartCasting and Cast get the same CastData one after the other, in the same frame.
        spell.StartCasting(castData);
        spell.Cast(castData);

    }

    public override TaskStatus OnUpdate()
    {
        return TaskStatus.Success;
    }
}
