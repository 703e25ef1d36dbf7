using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Central stat manager. Each <see cref="ActorStat"/> owns its base value and its own
/// stack of <see cref="StatModifier"/>s, so no two stats can ever share a data structure
/// or produce cross-stat interactions.
///
/// To add a new stat: extend <see cref="ActorStat"/> and register a new strategy in
/// <see cref="Strategies"/>. A bucket is created for every stat automatically.
/// </summary>
public class ActorStatsHandler {
    /// <summary>
    /// Every enum value gets a bucket, so adding an ActorStat without a strategy below makes
    /// publishing and resolving throw.
    /// </summary>
    private static readonly ActorStat[] AllStats = (ActorStat[])Enum.GetValues(typeof(ActorStat));

    private static readonly Dictionary<ActorStat, IStatStrategy> Strategies = new() {
        { ActorStat.MovementSpeed, new MovementSpeedStrategy() },
        { ActorStat.AttackSpeed, new AttackSpeedStrategy() },
    };

    private Actor _owner;

    // One isolated bucket per stat. Nothing else in the engine touches these lists,
    // so stat-to-stat interactions are impossible by construction.
    private readonly Dictionary<ActorStat, List<StatModifier>> _modifiersByStat = new();

    // Change-detection cache so the owner only gets written to when the quantized
    // result actually moves.
    private readonly Dictionary<ActorStat, float> _lastPublishedValues = new();

    public ActorStatsHandler() {
        // Buckets are created up front so every lookup in AllStats order finds a list.
        for (int i = 0; i < AllStats.Length; i++) {
            _modifiersByStat[AllStats[i]] = new List<StatModifier>();
        }
    }

    public bool HasModifiers {
        get {
            for (int i = 0; i < AllStats.Length; i++) {
                if (_modifiersByStat[AllStats[i]].Count > 0) {
                    return true;
                }
            }

            return false;
        }
    }

    public void SetOwner(Actor owner) {
        // Unsubscribe from the old owner first so a reassigned handler is never subscribed to two
        // actors.
        if (_owner != null) {
            _owner.OnActorBaseStatsChanged -= OnOwnerStatsChanged;
        }

        _owner = owner;

        if (_owner != null) {
            _owner.OnActorBaseStatsChanged += OnOwnerStatsChanged;
        }
    }

    /// <summary>
    /// Upserts a modifier keyed by its source. Use this for effects that must never
    /// stack with themselves (slows, debuffs, flash) — re-applying simply refreshes
    /// the magnitude instead of piling on more.
    /// </summary>
    public void SetModifier(object source, ActorStat stat, StatOperation operation, float value) {
        // A null source could not be found again by RemoveModifiersFrom, so it is rejected.
        if (source == null) {
            throw new ArgumentNullException(nameof(source));
        }

        List<StatModifier> bucket = GetBucket(stat);
        // The key is source plus operation, so one source may hold a Flat and a percent modifier
        // on the same stat at once.
        StatModifier existing = Find(bucket, source, operation);

        if (existing != null) {
            // An unchanged value returns early and skips the publish.
            if (Mathf.Approximately(existing.Value, value)) {
                return;
            }

            existing.Value = value;
        }
        else {
            bucket.Add(new StatModifier(source, operation, value));
        }

        PublishIfChanged(stat);
    }

    /// <summary>
    /// Removes the source from every stat; a null source or one with no modifiers publishes
    /// nothing.
    /// </summary>
    public void RemoveModifiersFrom(object source) {
        if (source == null) {
            return;
        }

        bool removedAny = false;

        for (int i = 0; i < AllStats.Length; i++) {
            List<StatModifier> bucket = _modifiersByStat[AllStats[i]];

            // Iterated backwards so RemoveAt does not skip the element after each removal.
            for (int j = bucket.Count - 1; j >= 0; j--) {
                if (bucket[j].Source != source) {
                    continue;
                }

                bucket.RemoveAt(j);
                removedAny = true;
            }
        }

        if (removedAny) {
            // Every stat is republished because the source could have touched several; unchanged
            // stats are filtered by PublishIfChanged.
            PublishAll();
        }
    }

    public void Dispose() {
        ClearBuckets();
        _lastPublishedValues.Clear();
        // Detaching the owner last unsubscribes from its base stat event.
        SetOwner(null);
    }

    public void Clear() {
        if (!HasModifiers) {
            return;
        }

        ClearBuckets();
        PublishAll();
    }

    /// <summary>Raw computed value before the stat's quantize is applied.</summary>
    public float GetEffectiveValue(ActorStat stat) {
        IStatStrategy strategy = GetStrategy(stat);
        float baseValue = GetBaseValue(strategy);
        List<StatModifier> bucket = GetBucket(stat);

        // With no modifiers the base is returned unchanged, skipping the strategy's soft limits
        // entirely.
        return bucket.Count == 0 ? baseValue : strategy.Resolve(baseValue, bucket);
    }

    /// <summary>Debug-friendly dump of every stat that currently has modifiers.</summary>
    public string GetDebugSnapshot() {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("ActorStatsHandler [" + (_owner ? _owner.name : "no owner") + "]");

        for (int s = 0; s < AllStats.Length; s++) {
            ActorStat stat = AllStats[s];
            List<StatModifier> bucket = _modifiersByStat[stat];
            if (bucket.Count == 0) {
                continue;
            }

            float baseValue = GetBaseValue(GetStrategy(stat));
            sb.AppendLine($"  {stat}: base {baseValue:0.##} -> effective {GetEffectiveValue(stat):0.##}");

            for (int i = 0; i < bucket.Count; i++) {
                StatModifier modifier = bucket[i];
                sb.AppendLine($"    {modifier.Operation} {modifier.Value:0.###} from {modifier.Source}");
            }
        }

        return sb.ToString();
    }

    private List<StatModifier> GetBucket(ActorStat stat) {
        if (!_modifiersByStat.TryGetValue(stat, out List<StatModifier> bucket)) {
            throw new ArgumentOutOfRangeException(nameof(stat), stat, "No bucket registered for this stat.");
        }

        return bucket;
    }

    private void ClearBuckets() {
        for (int i = 0; i < AllStats.Length; i++) {
            _modifiersByStat[AllStats[i]].Clear();
        }
    }

    private static StatModifier Find(List<StatModifier> bucket, object source, StatOperation operation) {
        for (int i = 0; i < bucket.Count; i++) {
            if (bucket[i].Source == source && bucket[i].Operation == operation) {
                return bucket[i];
            }
        }

        return null;
    }

    private float GetBaseValue(IStatStrategy strategy) {
        // Without an owner the base is zero, so a detached handler resolves from zero.
        return _owner != null ? strategy.GetBaseValue(_owner) : 0f;
    }

    private static IStatStrategy GetStrategy(ActorStat stat) {
        if (!Strategies.TryGetValue(stat, out IStatStrategy strategy)) {
            throw new ArgumentOutOfRangeException(nameof(stat), stat, "No strategy registered for this stat.");
        }

        return strategy;
    }

    private void PublishIfChanged(ActorStat stat) {
        IStatStrategy strategy = GetStrategy(stat);
        float quantized = strategy.Quantize(GetEffectiveValue(stat));

        // Only the quantized value is compared: a speed change from 300.2 to 300.4 rounds to 300
        // both times and writes nothing.
        if (_lastPublishedValues.TryGetValue(stat, out float previous) &&
            Mathf.Approximately(previous, quantized)) {
            return;
        }

        // The cache is updated even with no owner, so a later owner needs a base stat change or a
        // full publish to receive it.
        _lastPublishedValues[stat] = quantized;

        if (_owner != null) {
            strategy.WriteTo(_owner, quantized);
        }
    }

    private void OnOwnerStatsChanged() {
        // The cache is cleared so every stat is written again after a base change, even if the
        // quantized result matches.
        _lastPublishedValues.Clear();
        PublishAll();
    }

    private void PublishAll() {
        for (int i = 0; i < AllStats.Length; i++) {
            PublishIfChanged(AllStats[i]);
        }
    }
}
