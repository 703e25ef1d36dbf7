/*
 * Maps string ids to Unity assets held in a ScriptableObject loaded from Resources, so string
 * values in a configuration can be turned into asset references at runtime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DradeRa.Runtime
{
    // Catalog of Unity asset references that can be resolved at runtime by string id.
    [CreateAssetMenu(menuName = "Training/Runtime Asset Catalog", fileName = "RuntimeAssetCatalog")]
    public class RuntimeAssetCatalog : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            [Tooltip("Unique string ID used in ValueOverride.constantValue or .unityObjectValue mapping.")]
            public string id;
            public UnityEngine.Object asset;
        }

        public List<Entry> entries = new List<Entry>();

        private Dictionary<string, UnityEngine.Object> _lookup;

        public List<string> GetIds(Type assetType)
        {
            var ids = new List<string>();
            foreach (var e in entries)
            {
                // Entries are filtered by the asset's runtime type, so a subclass matches a base
                // type, and an entry with a null asset is skipped.
                if (e.asset != null && assetType.IsAssignableFrom(e.asset.GetType()))
                    ids.Add(e.id);
            }
            return ids;
        }

        public UnityEngine.Object Resolve(string id)
        {
            // The lookup is built on first use and then reused, so entries changed afterwards are
            // not seen. Ids compare case-insensitively, a later duplicate id replaces an earlier
            // one, and an unknown id returns null.
            if (_lookup == null) BuildLookup();
            _lookup.TryGetValue(id, out var obj);
            return obj;
        }

        private void BuildLookup()
        {
            _lookup = new Dictionary<string, UnityEngine.Object>(StringComparer.OrdinalIgnoreCase);
            foreach (var e in entries)
            {
                if (!string.IsNullOrEmpty(e.id) && e.asset != null)
                    _lookup[e.id] = e.asset;
            }
        }

        public static RuntimeAssetCatalog Load()
        {
            // Returns null when no asset named RuntimeAssetCatalog exists under a Resources
            // folder.
            return Resources.Load<RuntimeAssetCatalog>("RuntimeAssetCatalog");
        }
    }
}
