/*
 * Shares an OrientedBox2D between behavior tree tasks, such as the movement scorer's SafeBox,
 * showing "null" when unset.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedOrientedBox2D : SharedVariable<OrientedBox2D>
{
    public override string ToString()
    {
        return mValue != null ? mValue.ToString() : "null";
    }

    public static implicit operator SharedOrientedBox2D(OrientedBox2D value)
    {
        return new SharedOrientedBox2D { mValue = value };
    }
}
