/*
 * Lets behavior tree tasks share an AbilityType; the implicit conversion allows assigning a plain
 * value directly.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedAbilityType : SharedVariable<AbilityType>
{
    public override string ToString()
    {
        return mValue.ToString();
    }

    public static implicit operator SharedAbilityType(AbilityType value)
    {
        return new SharedAbilityType { mValue = value };
    }
}
