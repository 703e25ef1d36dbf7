/*
 * Passes the dodge speed, 500 by default, to the tree under the lowercase key "speed". The field
 * is a SharedFloat and is assigned without conversion.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class DodgeSkillShotBTDefinition : BTDefinition
{
    public SharedFloat Speed = 500f;

    public override void Serialize(Dictionary<string, object> fs)
    {
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
    }

    public override void ApplyVariables(BehaviorTree behaviorTree)
    {
        SharedFloat dodgeSpeed = Speed;
        behaviorTree.SetVariable("speed", dodgeSpeed);
    }
}
