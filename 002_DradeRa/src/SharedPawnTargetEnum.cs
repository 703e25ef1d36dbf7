/*
 * Shared variable for a PawnTargetEnum; a plain value converts implicitly into a new wrapper, and
 * ToString forwards to the held value.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedPawnTargetEnum : SharedVariable<PawnTargetEnum>
{
    public static implicit operator SharedPawnTargetEnum(PawnTargetEnum value) { return new SharedPawnTargetEnum { mValue = value }; }

    public override string ToString() => mValue.ToString();
}
