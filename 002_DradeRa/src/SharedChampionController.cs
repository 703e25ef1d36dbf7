/*
 * Behavior Designer shared variable for a ChampionController; a plain value converts implicitly
 * into a new wrapper, and an empty one prints "null".
 */
using System;
using BehaviorDesigner.Runtime;

[Serializable]
public class SharedChampionController : SharedVariable<ChampionController>
{
    public static implicit operator SharedChampionController(ChampionController value) { return new SharedChampionController { mValue = value }; }

    public override string ToString() => mValue == null ? "null" : mValue.ToString();
}
