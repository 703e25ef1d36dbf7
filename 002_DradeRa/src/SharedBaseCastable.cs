/*
 * Shares a BaseCasteable between behavior tree tasks, showing "null" when unset and accepting
 * direct assignment from one.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedBaseCastable : SharedVariable<BaseCasteable>
{
    public override string ToString()
    {
        return mValue != null ? mValue.ToString() : "null";
    }

    public static implicit operator SharedBaseCastable(BaseCasteable value)
    {
        return new SharedBaseCastable { mValue = value };
    }
}
