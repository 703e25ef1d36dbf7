using UnityEngine;

/// <summary>
/// A single contribution toward an <see cref="ActorStat"/>.
///
/// <para>
/// <see cref="ActorStatsHandler.SetModifier"/> keys modifiers by <see cref="Source"/> and
/// <see cref="Operation"/>; RemoveModifiersFrom() drops every modifier of a source.
/// </para>
/// </summary>
internal sealed class StatModifier {
    /// <summary>
    /// Source and operation are fixed at creation because they form the lookup key; only Value is
    /// updated in place.
    /// </summary>
    internal StatModifier(object source, StatOperation operation, float value) {
        Source = source;
        Operation = operation;
        Value = value;
    }

    public object Source { get; }

    public StatOperation Operation { get; }

    public float Value { get; set; }
}
