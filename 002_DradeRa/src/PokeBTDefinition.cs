/*
 * Holds the parameters for the poke tree: movement speed, skillshot offset 1 and the abilities to
 * consider, with Q only by default. ApplyVariables writes them into the tree. The persistence
 * overrides leave the dictionary untouched.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class PokeBTDefinition : BTDefinition
{
    public IntLogaritmic MovementSpeed = 300;
    public FloatLogaritmic SkillShotOffsetArea = 1;
    public List<AbilityType> AbilityTypesToConsider = new() { AbilityType.AbilityQ };

    public override void Serialize(Dictionary<string, object> fs)
    {
    }


    public override void Deserialize(Dictionary<string, object> fs)
    {
    }

    /// <summary>
    /// The keys here are the same as in the all-in definitions, so one tree's tasks can read any of
    /// these parameter sets.
    /// </summary>
    public override void ApplyVariables(BehaviorTree behaviorTree)
    {
        var movementSpeedVariable = (SharedIntLogaritmic)MovementSpeed;
        behaviorTree.SetVariable("MovementSpeed", movementSpeedVariable);

        var offsetAreaVariable = (SharedFloatLogaritmic)SkillShotOffsetArea;
        behaviorTree.SetVariable("SkillShotOffsetArea", offsetAreaVariable);
        
        var skillTypeAvailableForConsideration = (SharedAbilityTypeList)AbilityTypesToConsider;
        behaviorTree.SetVariable("AbilityTypesToConsider", skillTypeAvailableForConsideration);
    }
}
