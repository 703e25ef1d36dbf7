/*
 * Shares a BaseAbility between behavior tree tasks, showing "null" when unset and accepting direct
 * assignment from a BaseAbility.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedBaseAbility : SharedVariable<BaseAbility>
{
    public override string ToString()
    {
        return mValue != null ? mValue.ToString() : "null";
    }

    public static implicit operator SharedBaseAbility(BaseAbility value)
    {
        return new SharedBaseAbility { mValue = value };
    }
}
