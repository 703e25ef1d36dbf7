/*
 * Holds the tuning values for the complex all-in tree: movement speed, skillshot offset and the
 * abilities to consider, which defaults to Q alone. ApplyVariables writes each value into the tree
 * under a capitalised key. Serialize and Deserialize do nothing.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

/// <summary>
/// The class name uses a lowercase "in", so BTAssembler resolves the asset name "ComplexAllinBT",
/// and the asset has to be named that way.
/// </summary>
public class ComplexAllinBTDefinition : BTDefinition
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
