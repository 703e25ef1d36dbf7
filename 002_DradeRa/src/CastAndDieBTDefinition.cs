/*
 * Holds the parameters for the cast-and-die tree: attack range, movement speed, one selected
 * ability and the skillshot offset. ApplyVariables writes each of them into the tree. Serialize
 * and Deserialize are empty.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;


public class CastAndDieBTDefinition : BTDefinition
{
    public FloatLogaritmic SkillshotOffsetArea = 10;
    public AbilityType SelectedAbility = AbilityType.AbilityQ;
    public IntLogaritmic MovementSpeed = 300;
    public FloatLogaritmic AttackRange = 90;

    public override void Serialize(Dictionary<string, object> fs)
    {
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
    }

    public override void ApplyVariables(BehaviorTree behaviorTree)
    {
        // These keys are lower camel case, unlike the capitalised keys of the AllIn and Poke
        // definitions. They have to match this tree asset's own variable names.
        var attackRangeVariable = (SharedFloatLogaritmic)AttackRange;
        behaviorTree.SetVariable("attackRange", attackRangeVariable);
        var movementSpeedVariable = (SharedIntLogaritmic)MovementSpeed;
        behaviorTree.SetVariable("movementSpeed", movementSpeedVariable);
        var abilityTypeVariable = (SharedAbilityType)SelectedAbility;
        behaviorTree.SetVariable("selectedAbility", abilityTypeVariable);
        var offsetVariable = (SharedFloatLogaritmic)SkillshotOffsetArea;
        behaviorTree.SetVariable("skillshotOffsetArea", offsetVariable);
    }
}
