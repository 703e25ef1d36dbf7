/*
 * Behavior Designer shared variable for WaveUtilities; a plain value converts implicitly into a
 * new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedWaveUtilities : SharedVariable<WaveUtilities>
{
    public static implicit operator SharedWaveUtilities(WaveUtilities value) { return new SharedWaveUtilities { mValue = value }; }
	
	public override string ToString() => mValue is null ? "null" : mValue.ToString();
}
