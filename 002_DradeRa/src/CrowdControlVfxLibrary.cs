/*
 * Loads one asset from Resources on first access and maps each CCType to the VFX prefab that
 * ActorCCHandler spawns for it. The map is built from the serialized list on the first GetPrefab
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CrowdControlVfxLibrary", menuName = "ScriptableObjects/Crowd Control VFX Library")]
public class CrowdControlVfxLibrary : ScriptableObject
{
    private const string RESOURCE_PATH = "CrowdControl/CrowdControlVfxLibrary";

    private static CrowdControlVfxLibrary _instance;

    private Dictionary<CCType, CCVfx> _prefabsByType;

    public static CrowdControlVfxLibrary Instance
    {
        get
        {
            if (_instance)
            {
                return _instance;
            }
            // While the asset is missing, _instance stays null, so each access retries the load
            // and logs the error again.
            _instance = Resources.Load<CrowdControlVfxLibrary>(RESOURCE_PATH);
            if (!_instance)
            {
                Debug.LogError($">>>{nameof(CrowdControlVfxLibrary)}: no asset at Resources/{RESOURCE_PATH}.");
            }
            return _instance;
        }
    }

    // Note: a type with no entry simply has no prefab and returns null rather than throwing.
    [Tooltip("VFX played on any actor under the matching crowd control, whatever its source. A type left out of the list simply has no VFX, and " +
        "two types may share a prefab.")]
    [SerializeField]
    private CCVfxEntry[] _vfxByType = System.Array.Empty<CCVfxEntry>();

    public CCVfx GetPrefab(CCType type)
    {
        // Built once and then cached, so changes to _vfxByType after the first lookup are not
        // seen.
        if (_prefabsByType == null)
        {
            _prefabsByType = BuildLookup();
        }
        if (!_prefabsByType.TryGetValue(type, out CCVfx prefab))
        {
            return null;
        }
        return prefab;
    }

    private Dictionary<CCType, CCVfx> BuildLookup()
    {
        Dictionary<CCType, CCVfx> lookup = new Dictionary<CCType, CCVfx>();
        for (int i = 0; i < _vfxByType.Length; i++)
        {
            CCVfxEntry entry = _vfxByType[i];
            // Entries with no prefab are skipped, and a later entry with the same type overwrites
            // an earlier one.
            if (entry.Prefab)
            {
                lookup[entry.Type] = entry.Prefab;
            }
        }
        return lookup;
    }

    [System.Serializable]
    private struct CCVfxEntry
    {
        public CCType Type;
        public CCVfx Prefab;
    }
}
