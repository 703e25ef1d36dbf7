/*
 * Base for behavior-tree parameter sets. All three virtual members are empty, so a subclass that
 * overrides nothing adds a tree with no variables set.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

public class BTDefinition : IFSSerializable
{
    public virtual void Serialize(Dictionary<string, object> fs)
    {
    }

    public virtual void Deserialize(Dictionary<string, object> fs)
    {
    }

    public virtual void ApplyVariables(BehaviorTree behaviorTree)
    {
    }
}
