using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Note: the container for every crowd control on an actor. Each 'CCType' is resolved by an 'ICCStrategy', which receives every entry of that type,
// one per source, and a VFX is kept alive while the type has any entry.
public class ActorCCHandler
{
    /// <summary>
    /// Gathers every crowd control on an actor: one entry per source and type, each type resolved
    /// by its strategy, with a VFX kept while the type has entries.
    /// </summary>
    private static readonly CCType[] AllTypes = (CCType[])Enum.GetValues(typeof(CCType));

    /// <summary>
    /// Only Slow has a strategy; resolving any other type throws in GetStrategy.
    /// </summary>
    private static readonly Dictionary<CCType, ICCStrategy> Strategies = new()
    {
        { CCType.Slow, new SlowStrategy() },
    };

    private Actor _owner;

    // Note: one list per 'CCType', created up front in the constructor.
    private readonly Dictionary<CCType, List<CCEntry>> _entriesByType = new();

    private readonly Dictionary<CCType, CCVfx> _activeVfxByType = new();

    public ActorCCHandler()
    {
        // One list per CCType from the start, so GetEntries finds every enum value.
        for (int t = 0; t < AllTypes.Length; t++)
        {
            _entriesByType[AllTypes[t]] = new List<CCEntry>();
        }
    }

    public void SetOwner(Actor owner)
    {
        _owner = owner;
    }

    public bool HasCC(CCType type)
    {
        return GetEntries(type).Count > 0;
    }

    public void SetCC(object source, CCType type, float value)
    {
        if (source == null)
        {
            // Entries are identified by their source reference, so a null source could never be
            // found or removed again.
            throw new ArgumentNullException(nameof(source));
        }

        List<CCEntry> entries = GetEntries(type);
        CCEntry entry = Find(entries, source);

        if (entry != null)
        {
            // the same value again is only a refresh, nothing to resolve
            if (Mathf.Approximately(entry.Value, value))
            {
                return;
            }

            entry.Value = value;
        }
        else
        {
            entries.Add(new CCEntry(source, value));
        }

        // Any new or changed value recomputes the whole type from all its sources.
        Resolve(type);
    }

    // Note: removes one source from every type, then resolves each type that actually had an entry of its own. After this the strategy is recomputed
    // from whatever remained.
    public void RemoveFrom(object source)
    {
        if (source == null)
        {
            return;
        }

        for (int t = 0; t < AllTypes.Length; t++)
        {
            CCType type = AllTypes[t];
            List<CCEntry> entries = _entriesByType[type];
            bool removedAny = false;

            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                if (entries[i].Source == source)
                {
                    entries.RemoveAt(i);
                    removedAny = true;
                }
            }

            if (removedAny)
            {
                Resolve(type);
            }
        }
    }

    public void Clear()
    {
        for (int t = 0; t < AllTypes.Length; t++)
        {
            CCType type = AllTypes[t];
            List<CCEntry> entries = _entriesByType[type];

            if (entries.Count == 0)
            {
                continue;
            }

            entries.Clear();
            Resolve(type);
        }
    }

    // Note: called when the actor goes away for good, so the VFX are stopped and nothing of the actor is held anymore.
    public void Dispose()
    {
        for (int t = 0; t < AllTypes.Length; t++)
        {
            _entriesByType[AllTypes[t]].Clear();
            // Unlike Clear, strategies are not told to remove; only the VFX are stopped.
            StopVfx(AllTypes[t]);
        }

        _owner = null;
    }

    // Note: every active entry of this actor, one line per source, for debugging.
    public string GetDebugSnapshot()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine($"{nameof(ActorCCHandler)} [{(_owner ? _owner.name : "no owner")}]");

        for (int t = 0; t < AllTypes.Length; t++)
        {
            CCType type = AllTypes[t];
            List<CCEntry> entries = _entriesByType[type];

            if (entries.Count == 0)
            {
                continue;
            }

            builder.AppendLine($"  {type}:");

            for (int i = 0; i < entries.Count; i++)
            {
                builder.AppendLine($"    {entries[i].Value:0.###} from {entries[i].Source}");
            }
        }

        return builder.ToString();
    }

    private void Resolve(CCType type)
    {
        // Before SetOwner, or after Dispose, entries are kept but nothing is applied to an actor.
        if (_owner == null)
        {
            return;
        }

        List<CCEntry> entries = GetEntries(type);
        ICCStrategy strategy = GetStrategy(type);

        if (entries.Count == 0)
        {
            strategy.Remove(_owner);
        }
        else
        {
            strategy.Apply(_owner, entries);
        }

        UpdateVfx(type);
    }

    private void UpdateVfx(CCType type)
    {
        if (HasCC(type))
        {
            SpawnVfx(type);
        }
        else
        {
            StopVfx(type);
        }
    }

    private void SpawnVfx(CCType type)
    {
        // A destroyed VFX still stored for the type fails the Unity null check and is replaced.
        if (_activeVfxByType.TryGetValue(type, out CCVfx existing) && existing)
        {
            return;
        }

        // With no library asset or no prefab for the type, the CC still applies but shows nothing.
        CCVfx prefab = CrowdControlVfxLibrary.Instance?.GetPrefab(type);

        if (!prefab)
        {
            return;
        }

        CCVfx particle = UnityEngine.Object.Instantiate(prefab, _owner.transform.position, Quaternion.identity);
        particle.Play(_owner);
        _activeVfxByType[type] = particle;
    }

    private void StopVfx(CCType type)
    {
        if (!_activeVfxByType.TryGetValue(type, out CCVfx particle))
        {
            return;
        }

        // Removed before stopping, since StopAndFade destroys the object later and the stored
        // reference would go stale.
        _activeVfxByType.Remove(type);

        if (particle)
        {
            particle.StopAndFade();
        }
    }

    // Note: every 'CCType' has a list, created in the constructor, so a miss can only be a type this class was never told about.
    private List<CCEntry> GetEntries(CCType type)
    {
        if (!_entriesByType.TryGetValue(type, out List<CCEntry> entries))
        {
            throw new ArgumentOutOfRangeException(nameof(type), type, "No entry list registered for this CC type.");
        }

        return entries;
    }

    private static ICCStrategy GetStrategy(CCType type)
    {
        if (!Strategies.TryGetValue(type, out ICCStrategy strategy))
        {
            throw new ArgumentOutOfRangeException(nameof(type), type, "No strategy registered for this CC type.");
        }

        return strategy;
    }

    private static CCEntry Find(List<CCEntry> entries, object source)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            // Matches by reference, so two sources that are equal but distinct objects get
            // separate entries.
            if (entries[i].Source == source)
            {
                return entries[i];
            }
        }

        return null;
    }
}

// Note: one entry of one type on one actor, identified by its 'Source'.
internal sealed class CCEntry
{
    internal CCEntry(object source, float value)
    {
        Source = source;
        Value = value;
    }

    public object Source { get; }

    public float Value { get; set; }
}
