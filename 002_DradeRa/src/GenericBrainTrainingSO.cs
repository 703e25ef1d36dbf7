/*
 * Keeps a brain's training values in one flat map, rawFirestoreData, and converts between that map
 * and a grouped dictionary. Deserialize flattens module dictionaries, dotted paths and unknown
 * nested dictionaries into the map. Serialize regroups values per module using the brain's
 * Firestore-mode value overrides, and puts leftovers under "unassigned". The accessor methods edit
 * the map in between, and both directions name groups through GetModuleKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds Firestore data for ALL modules of a brain as a single dictionary.
/// </summary>
[Serializable]
public class GenericBrainTrainingSO : TrainingParentSO
{
    /// <summary>
    /// When null, Serialize passes raw data straight through and Deserialize skips every module
    /// lookup; GetModuleKey needs it assigned.
    /// </summary>
    public DradeRa.DradeRa brain;

    public override void Serialize(Dictionary<string, object> fs)
    {
        base.Serialize(fs);

        // Try to build fresh structured output from brain field overrides
        if (brain == null)
        {
            // No brain — use raw data as-is
            if (rawFirestoreData != null)
                foreach (var kvp in rawFirestoreData)
                    if (!fs.ContainsKey(kvp.Key)) fs[kvp.Key] = kvp.Value;
            // Without a brain, raw entries were copied only where the base left the key free,
            // "level" went out like any other key, and nothing is grouped.
            return;
        }

        // Gather field overrides from the brain
        var moduleOverrides = new Dictionary<string, Dictionary<string, object>>();

        // Add fresh values for declared field declarations
        foreach (var ov in brain.valueOverrides.Where(o =>
            o.mode == DradeRa.ValueOverride.Mode.Firestore &&
            !string.IsNullOrEmpty(o.firestoreKey)))
        {
            // Overrides with the same module key share one group, created on first use even if no
            // value ends up in it.
            string moduleKey = GetModuleKey(ov.moduleIndex);
            if (!moduleOverrides.TryGetValue(moduleKey, out var d))
            {
                d = new Dictionary<string, object>();
                moduleOverrides[moduleKey] = d;
            }
            // Get fresh value from raw data, fall back to default
            object freshValue;
            // Precedence is the loaded raw value, then the override's non-empty default string;
            // with neither, the key is left out of the group.
            if (rawFirestoreData != null && rawFirestoreData.TryGetValue(ov.firestoreKey, out freshValue))
                d[ov.firestoreKey] = freshValue;
            else if (!string.IsNullOrEmpty(ov.defaultValue))
                d[ov.firestoreKey] = ov.defaultValue;
        }

        // Preserve any raw keys not covered by field declarations
        if (rawFirestoreData != null)
        {
            var declaredKeys = new HashSet<string>(
                brain.valueOverrides.Where(o => o.mode == DradeRa.ValueOverride.Mode.Firestore)
                    .Select(o => o.firestoreKey));

            // Example: raw {speed:3, level:2, extra:1} with declared key "speed" on module 0 gives
            // fs[module 0 key] = {speed:3} and fs["unassigned"] = {extra:1}; "level" is dropped on
            // this path.
            foreach (var kvp in rawFirestoreData)
            {
                if (kvp.Key == "level") continue;
                if (!declaredKeys.Contains(kvp.Key))
                {
                    Dictionary<string, object> unassigned;
                    if (!moduleOverrides.TryGetValue("unassigned", out unassigned))
                    {
                        unassigned = new Dictionary<string, object>();
                        moduleOverrides["unassigned"] = unassigned;
                    }
                    unassigned[kvp.Key] = kvp.Value;
                }
            }
        }

        // Merge module overrides into fs
        foreach (var kvp in moduleOverrides)
            fs[kvp.Key] = kvp.Value;
    }

    public override void Deserialize(Dictionary<string, object> fs)
    {
        base.Deserialize(fs);

        // Start from a copy of the incoming data
        rawFirestoreData = fs != null ? new Dictionary<string, object>(fs) : new Dictionary<string, object>();
        // A null input leaves an empty map. The copy keeps every original entry, including nested
        // dictionaries under their own keys; the passes below only add or overwrite flattened
        // entries.
        if (fs == null) return;

        // Store top-level non-dictionary values; dotted paths are stored under their leaf key
        foreach (var kvp in fs)
        {
            if (!(kvp.Value is Dictionary<string, object>))
            {
                // Example: "practice.cycles.firstCycle" keeps its full key from the copy and is
                // also stored as "firstCycle"; paths that share a leaf overwrite each other.
                if (kvp.Key.Contains('.'))
                {
                    // Flat path: "practice.cycles.firstCycle" → store leaf key only
                    string leafKey = kvp.Key.Substring(kvp.Key.LastIndexOf('.') + 1);
                    rawFirestoreData[leafKey] = kvp.Value;
                }
                else
                {
                    rawFirestoreData[kvp.Key] = kvp.Value;
                }
            }
        }

        // Unknown nested dictionaries not owned by declared modules — flatten into rawFirestoreData
        foreach (var kvp in fs)
        {
            if (kvp.Value is Dictionary<string, object> nested)
            {
                // A nested dictionary counts as a module only if its key equals one of the brain's
                // current module keys; without a brain, none do.
                bool isDeclaredModule = brain != null &&
                    Enumerable.Range(0, brain.Modules.Count).Any(i => GetModuleKey(i) == kvp.Key);
                if (!isDeclaredModule)
                {
                    foreach (var inner in nested)
                        rawFirestoreData[inner.Key] = inner.Value;
                }
            }
        }

        // Extract declared module values into rawFirestoreData
        if (brain != null)
        {
            // Runs last, so module values overwrite same-named keys from the earlier passes;
            // Serialize's "unassigned" group is not a module key, so the pass above flattens it
            // back.
            for (int i = 0; i < brain.Modules.Count; i++)
            {
                string moduleKey = GetModuleKey(i);
                if (fs.TryGetValue(moduleKey, out object val) &&
                    val is Dictionary<string, object> moduleData)
                {
                    // Merge module values into rawFirestoreData (flat)
                    foreach (var kvp in moduleData)
                        rawFirestoreData[kvp.Key] = kvp.Value;
                }
            }
        }
    }

    public void SetValue(string key, object value)
    {
        if (rawFirestoreData == null) rawFirestoreData = new Dictionary<string, object>();
        rawFirestoreData[key] = value;
    }

    /// <summary>
    /// Conversion goes through Convert.ChangeType, so a stored double 3.0 read as int gives 3; a
    /// missing key or any failed conversion returns false with value left at default.
    /// </summary>
    public bool TryGetValue<T>(string key, out T value)
    {
        value = default;
        if (rawFirestoreData == null || !rawFirestoreData.TryGetValue(key, out object raw))
            return false;
        try { value = (T)Convert.ChangeType(raw, typeof(T)); return true; }
        catch { return false; }
    }

    public void SetCollectionEntry(string collectionKey, string entryKey, Dictionary<string, object> entryData)
    {
        if (rawFirestoreData == null)
            rawFirestoreData = new Dictionary<string, object>();

        Dictionary<string, object> collection;
        // A missing key, or a non-dictionary value under it, is replaced by a new empty
        // collection.
        if (!rawFirestoreData.TryGetValue(collectionKey, out object existing) ||
            !(existing is Dictionary<string, object>))
        {
            collection = new Dictionary<string, object>();
            rawFirestoreData[collectionKey] = collection;
        }
        else
        {
            collection = (Dictionary<string, object>)existing;
        }

        collection[entryKey] = entryData;
    }

    public void RemoveCollectionEntry(string collectionKey, string entryKey)
    {
        if (rawFirestoreData == null) return;
        if (!rawFirestoreData.TryGetValue(collectionKey, out object existing)) return;
        if (!(existing is Dictionary<string, object> collection)) return;

        collection.Remove(entryKey);
        // Emptying a collection removes its key, so a later SetCollectionEntry recreates it from
        // scratch.
        if (collection.Count == 0)
            rawFirestoreData.Remove(collectionKey);
    }

    private string GetModuleKey(int moduleIndex)
    {
        // A display-name override wins, then the module's type name, then the index as text; for
        // example, a null slot 2 with no override gives "2".
        string displayNameOverride = brain.GetModuleDisplayNameOverride(moduleIndex);
        if (!string.IsNullOrEmpty(displayNameOverride))
            return displayNameOverride;

        if (brain.Modules != null && moduleIndex < brain.Modules.Count && brain.Modules[moduleIndex] != null)
            return brain.Modules[moduleIndex].GetType().Name;

        return $"{moduleIndex}";
    }
}
