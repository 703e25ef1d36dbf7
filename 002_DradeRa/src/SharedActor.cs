/*
 * Shares an Actor between behavior tree tasks, showing "null" when unset and accepting direct
 * assignment from an Actor.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedActor : SharedVariable<Actor>
{
    public override string ToString()
    {
        return mValue != null ? mValue.ToString() : "null";
    }

    public static implicit operator SharedActor(Actor value)
    {
        return new SharedActor { mValue = value };
    }
}
