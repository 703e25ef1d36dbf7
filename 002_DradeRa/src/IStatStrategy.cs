/*
 * Splits a stat calculation into four internal steps: read an Actor's base value, resolve it
 * against a read-only list of StatModifier, quantize the result, and write it back to the Actor.
 */
using System.Collections.Generic;

interface IStatStrategy
{
    float GetBaseValue(Actor owner);
    float Resolve(float baseValue, IReadOnlyList<StatModifier> modifiers);
    float Quantize(float effectiveValue);
    void WriteTo(Actor owner, float effectiveValue);
}
