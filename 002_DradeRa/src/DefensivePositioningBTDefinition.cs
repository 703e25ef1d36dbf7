/*
 * Passes one speed value, 300 by default, to the defensive-positioning tree under "Speed". The
 * field is already a SharedFloat, so it needs no conversion.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class DefensivePositioningBTDefinition : BTDefinition
{
    public SharedFloat Speed = 300.0f;

    public override void Serialize(Dictionary<string, object> fs)
    {
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
    }

    public override void ApplyVariables(BehaviorTree behaviorTree)
    {
        SharedFloat dashSpeed = Speed;
        behaviorTree.SetVariable("Speed", dashSpeed);
    }
}
