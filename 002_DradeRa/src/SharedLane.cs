/*
 * Shared variable for a Lane; a plain value converts implicitly, and ToString forwards to the held
 * value.
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedLane : SharedVariable<Lane>
{
    public static implicit operator SharedLane(Lane value) { return new SharedLane { mValue = value }; }

    public override string ToString() => mValue.ToString();
}
