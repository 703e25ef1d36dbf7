/*
 * Holds the tuning values for the all-in tree and pushes them into a BehaviorTree as shared
 * variables through ApplyVariables. Serialize and Deserialize do nothing, so these fields never
 * pass through the dictionary.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class AllInBTDefinition : BTDefinition
{
    public IntLogaritmic MvmntSoeed = 300;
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
        // Each field is converted to its shared-variable type and stored under a string key. The
        // keys must match the variable names the tree's tasks are bound to.
        var movementSpeedVariable = (SharedIntLogaritmic)MvmntSoeed;
        behaviorTree.SetVariable("MovementSpeed", movementSpeedVariable);

        var offsetAreaVariable = (SharedFloatLogaritmic)SkillShotOffsetArea;
        behaviorTree.SetVariable("SkillShotOffsetArea", offsetAreaVariable);
        
        var skillTypeAvailableForConsideration = (SharedAbilityTypeList)AbilityTypesToConsider;
        behaviorTree.SetVariable("AbilityTypesToConsider", skillTypeAvailableForConsideration);
    }
}
