/*
 * Shares a list of AbilityType values between behavior tree tasks, giving each new instance an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedAbilityTypeList : SharedVariable<List<AbilityType>>
{
    public SharedAbilityTypeList()
    {
        Value = new List<AbilityType>();
    }

    public override string ToString()
    {
        // Null and empty lists both display as "None"; otherwise the entries are joined with a
        // comma and a space.
        if (Value == null || Value.Count == 0)
            return "None";

        return string.Join(", ", Value.Select(type => type.ToString()).ToArray());
    }

    public static implicit operator SharedAbilityTypeList(List<AbilityType> value)
    {
        return new SharedAbilityTypeList { Value = value };
    }
}
