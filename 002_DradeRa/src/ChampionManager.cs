/*
 * Static champion registry. SetChampionLists filters a catalog into a map by key plus a playable
 * list and an AI-usable list, and the getters read from these, handing out clones or list copies.
 * Until SetChampionLists runs, every lookup misses. It also tracks how often each champion was
 * used: a key's presence in that map is what counts as unlocked, and every change is written
 * through PlayerDB. The locked and unlocked queries combine both sides, so they only give full
 * answers once the catalog and the used map are both set.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ChampionManager
{
    /// <summary>
    /// Every loaded champion keyed by keyName, whatever its playable or AI flags. GetChampion reads
    /// only this map.
    /// </summary>
    private static Dictionary<string, ChampionSO> _championsByKey = new Dictionary<string, ChampionSO>();

    private static List<ChampionSO> _playable = new List<ChampionSO>();
    private static List<ChampionSO> _aiUsable = new List<ChampionSO>();

    /// <summary>
    /// Use count per key. Presence means unlocked, so a champion that is unlocked but never used
    /// sits at 0.
    /// </summary>
    private static Dictionary<string, int> _usedChampions = new Dictionary<string, int>();

    public const ChampionKey DEFAULT_CHAMPION_KEY = ChampionKey.Ezreal;

    public static ChampionKey GetChampionKey(string nameKey)
    {
        // Enum.Parse is case-sensitive and throws on a name that has no ChampionKey entry.
        return System.Enum.Parse<ChampionKey>(nameKey);
    }

    // Keep in sync with ChampionKey — anything without an enum entry never loads. The
    // ReleaseStage gate lets new phases be seeded early and switched on per environment.
    public static void SetChampionLists(List<ChampionSO> allChampionList)
    {
        // The collections are rebuilt rather than cleared, so a reload drops anything missing from
        // the new catalog. With an empty catalog all three stay empty.
        _championsByKey = new Dictionary<string, ChampionSO>();
        _playable = new List<ChampionSO>();
        _aiUsable = new List<ChampionSO>();

        if (allChampionList.Count == 0)
        {
            Debug.LogError(">>> SetChampionLists: no champions found.");
            return;
        }

        System.Type keyEnum = typeof(ChampionKey);
        ReleaseStage minStage = ChampionEnvironment.MinVisibleStage();

        foreach (var championSO in allChampionList)
        {
            // Exact string match against the names of the ChampionKey members.
            bool onKeyEnum = System.Enum.IsDefined(keyEnum, championSO.keyName);
            // Stages are compared by enum value, so only entries at the minimum visible stage or
            // later pass.
            if (!onKeyEnum || championSO.releaseStage < minStage)
            {
                continue;
            }

            // `isEnabled` is the GLOBAL switch: off = hidden entirely, nobody (player or AI)
            // can select it. AI usage is the separate isAiUsable flag.
            if (!championSO.isEnabled)
            {
                if (championSO.isPlayable)
                {
                    Debug.LogWarning($">>> Champion '{championSO.keyName}' is " +
                        "isEnabled=false → hidden entirely, but isPlayable=true. Check the switch " +
                        "(legacy docs used isEnabled as the AI flag).");
                }

                continue;
            }

            // A duplicate keyName overwrites the map entry, but both copies are still added to the
            // lists below.
            _championsByKey[championSO.keyName] = championSO;

            if (championSO.isPlayable)
            {
                _playable.Add(championSO);
            }

            if (championSO.isAiUsable)
            {
                _aiUsable.Add(championSO);
            }
        }

        Debug.Log($">>> Loaded {_championsByKey.Count} champions " +
            $"({_playable.Count} playable, {_aiUsable.Count} AI).");
    }

    public static void SetUsedChampionList(Dictionary<string, int> usedChampions)
    {
        // Keeps the caller's dictionary itself, so later unlocks and count changes modify that
        // same object.
        _usedChampions = usedChampions;
    }

    public static void SetUsedChampion(ChampionSO championSO)
    {
        string key = championSO.keyName;

        // The first use stores 1 and each later use adds one. For example, a count of 0 after
        // unlocking becomes 1, and 2 becomes 3 on reuse.
        if (!_usedChampions.ContainsKey(key))
        {
            _usedChampions.Add(key, 1);
        }
        else
        {
            _usedChampions[key]++;
        }

        PlayerDB.SaveUsedChampion(key, _usedChampions[key]);
    }

    public static void UnlockChampion(string nameKey)
    {
        // Dictionary.Add throws if the key is already unlocked, and nothing is saved in that case.
        _usedChampions.Add(nameKey, 0);
        PlayerDB.SaveUsedChampion(nameKey, 0);
    }

    // These are meant for SELECTION only — they intentionally expose just what's pickable:
    // playable → selectable by humans; AI-usable → eligible for AI picks. Anything whose
    // LOADING must work resolves through GetChampion, which covers every enabled catalog
    // entry regardless of those flags.
    public static List<ChampionSO> GetAiChampionList()
    {
        // Returns a copy, so callers can reorder or trim it without touching the registry.
        return new List<ChampionSO>(_aiUsable);
    }

    public static Dictionary<string, int> GetUsedChampions()
    {
        // Returns the live map, not a copy.
        return _usedChampions;
    }

    // Convienience for displaying only the unlocked champs
    public static List<ChampionSO> GetUnlockedChampionList()
    {
        var list = new List<ChampionSO>();

        // Order follows the enumeration of the used map. Unlocked keys that are not playable are
        // skipped.
        foreach (var item in _usedChampions)
        {
            var o = _playable.Find(x => x.keyName == item.Key);
            if (o != null)
            {
                list.Add(o);
            }
        }

        return list;
    }

    // Convienience for displaying only the locked champs
    public static List<ChampionSO> GetLockedChampionList()
    {
        // Playable champions that have no entry in the used map at all.
        return _playable.Where(c => !_usedChampions.ContainsKey(c.keyName)).ToList();
    }

    public static bool IsChampionUnlocked(string championKey)
    {
        return _usedChampions.ContainsKey(championKey);
    }

    public static ChampionSO GetPlayableChampion(string keyName)
    {
        var championSO = _playable.Find(x => x.keyName == keyName);
        if (championSO != null)
        {
            // Hands out a clone of the cached entry. On a miss it logs an error and returns null.
            return championSO.Clone();
        }
        Debug.LogError($"Playable {keyName}SO not found.");
        return null;
    }

    // Instantiation path: ANY loaded, enabled champion, regardless of isPlayable /
    // isAiUsable — those flags govern discovery (selection grids, AI pickers), not loadability.
    public static ChampionSO GetChampion(string keyName)
    {
        if (_championsByKey.TryGetValue(keyName, out var championSO))
        {
            return championSO.Clone();
        }

        Debug.LogError($"{keyName}SO not found.");
        return null;
    }

    // Looks up only among the AI-usable champions.
    public static ChampionSO GetAiChampion(string keyName)
    {
        var championSO = _aiUsable.Find(x => x.keyName == keyName);
        if (championSO != null)
        {
            return championSO.Clone();
        }

        Debug.LogError($"AI champion '{keyName}' not found (not loaded or not AI-usable).");
        return null;
    }

    public static List<ChampionSO> GetPlayableMeleeChampions()
    {
        return _playable.Where(c => c.isMelee).ToList();
    }

    public static List<ChampionSO> GetPlayableRangedChampions()
    {
        return _playable.Where(c => !c.isMelee).ToList();
    }

    public static List<ChampionSO> GetPlayableChampionsByRole(Role role)
    {
        return _playable.Where(c => c.championLane == role).ToList();
    }

    public static List<ChampionSO> GetPlayableChampionsWithAimAbilities()
    {
        return _playable.Where(HasAimAbilities).ToList();
    }

    public static List<ChampionKey> GetPlayableChampionsKeysWithAimAbilities()
    {
        // Parse cannot fail here, because loading already required a ChampionKey entry.
        return GetPlayableChampionsWithAimAbilities()
            .Select(c => System.Enum.Parse<ChampionKey>(c.keyName)).ToList();
    }

    private static bool HasAimAbilities(ChampionSO champion)
    {
        // Loads the prefab by keyName. A missing prefab, a missing ChampionController, or data
        // that is not a ChampionDataSO all count as having no aim abilities.
        GameObject prefab = ResourcesFactory.Get<GameObject>(champion.keyName);
        if (prefab != null)
        {
            ChampionDataSO prefabData = prefab.GetComponent<ChampionController>()?.ActorDataSo as ChampionDataSO;
            if (prefabData != null)
            {
                // Any nonzero AimAbilities value counts.
                return prefabData.AimAbilities != 0;
            }
        }

        return false;
    }

    public static List<ChampionSO> GetPlayableChampions()
    {
        return new List<ChampionSO>(_playable);
    }

    public static GameObject LoadChampion(ChampionSO championSo)
    {
        // Loads Champions/keyName from Resources. Resources.Load returns null when nothing is
        // found there.
        return Resources.Load<GameObject>($"Champions/{championSo.keyName}");
    }
}
