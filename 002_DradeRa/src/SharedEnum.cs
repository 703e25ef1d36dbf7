/*
 * Shared variable holding any enum value as Enum; a plain value converts implicitly, and an empty
 * one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedEnum : SharedVariable<Enum>
{
    public static implicit operator SharedEnum(Enum value) { return new SharedEnum { mValue = value }; }

    public override string ToString() => mValue is null ? "null" : mValue.ToString();
}
