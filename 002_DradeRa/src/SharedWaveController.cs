/*
 * Behavior Designer shared variable for a WaveController; a plain value converts implicitly into a
 * new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedWaveController : SharedVariable<WaveController>
{
    public static implicit operator SharedWaveController(WaveController value) { return new SharedWaveController { mValue = value }; }

    public override string ToString() => mValue == null ? "null" : mValue.ToString();
}
