using System.Collections.Generic;
using UnityEngine;

// Note: a slow reduces movement speed by the strongest value among all its sources, so a single modifier per actor is replaced in place
// whenever the entries change.
internal sealed class SlowStrategy : ICCStrategy
{
    public void Apply(Actor owner, IReadOnlyList<CCEntry> entries)
    {
        float strongest = 0f;
        for (int i = 0; i < entries.Count; i++)
        {
            strongest = Mathf.Max(strongest, entries[i].Value);
        }
        // The strategy itself is the modifier source, so each apply replaces its one modifier.
        owner.Stats.SetModifier(this, ActorStat.MovementSpeed, StatOperation.ReducePercent, strongest);
    }

    public void Remove(Actor owner)
    {
        owner.Stats.RemoveModifiersFrom(this);
    }
}
