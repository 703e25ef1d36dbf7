/*
 * Holds the parameters for the complex trader tree. It has a smaller default skillshot offset of
 * 0.5 and considers Q, E and W by default. The list is written under "AbilityTypesToConsider", the
 * same name as the input a task such as AbilityNotOnCooldown takes, and that task would choose the
 * longest-range ready ability among the three. The fields marked HideOnConsole carry that
 * attribute, and the controller field is not passed to the tree.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class ComplexTraderBTDefinition : BTDefinition
{
    public IntLogaritmic MovementSpeed = 300;
    public FloatLogaritmic SkillShotOffsetArea = 0.5f;
    [HideOnConsole]
    public List<AbilityType> AbilityTypesToConsider = new() { AbilityType.AbilityQ, AbilityType.AbilityE, AbilityType.AbilityW };
    [HideOnConsole] public ChampionController ThisController;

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
