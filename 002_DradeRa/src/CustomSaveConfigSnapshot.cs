using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Codec for the scene/level configuration a save state restores besides value overrides — the level
/// and the scene args (champion args are stored by champion name). Captured once on create, applied on
/// load. <c>null</c> = nothing captured, not "clear".
/// </summary>
public static class CustomSaveConfigSnapshot
{
    [Serializable]
    private class ConfigSnapshot
    {
        public int level;
        public string championKey;
        public List<Arg> args = new List<Arg>();
    }

    [Serializable]
    private class Arg
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// Returns null for null input, which Apply treats as nothing to restore. Null-valued args are
    /// dropped, so they are simply absent after a round trip.
    /// </summary>
    public static string Capture(TrainingConfigData data)
    {
        if (data == null)
            return null;

        ConfigSnapshot snapshot = new ConfigSnapshot
        {
            level = data.level,
            championKey = data.championSO != null ? data.championSO.keyName : ""
        };

        if (data.args != null)
        {
            foreach (KeyValuePair<string, object> pair in data.args)
            {
                if (pair.Value == null)
                    continue;
                // Champion args store the name (resolved against the roster at load), not ToString().
                string value = pair.Value is AIChampion c ? c.championName : pair.Value.ToString();
                snapshot.args.Add(new Arg { key = pair.Key, value = value });
            }
        }

        return JsonUtility.ToJson(snapshot);
    }

    public static void Apply(string json, TrainingConfigData target)
    {
        if (string.IsNullOrEmpty(json) || target == null)
            return;

        ConfigSnapshot snapshot;
        try
        {
            snapshot = JsonUtility.FromJson<ConfigSnapshot>(json);
        }
        catch (Exception e)
        {
            Debug.LogWarning(">>>CustomSaveConfigSnapshot: restore failed: " + e.Message);
            return;
        }
        if (snapshot == null)
            return;

        // The level is always overwritten from the snapshot, but existing args are merged and only
        // overwritten per key, never cleared.
        target.level = snapshot.level;

        if (snapshot.args == null)
            return;

        target.args ??= new Dictionary<string, object>();
        foreach (Arg arg in snapshot.args)
        {
            // The enemy selection is resolved by name against the current roster. If no champion
            // matches, the existing value is left in place instead of storing the raw string.
            if (arg.key == "ENEMY_SELECTION")
            {
                List<AIChampion> championList = EnemyAIChampionsSO.availableChampionList;
                AIChampion champion = championList != null
                    ? championList.FirstOrDefault(c => c != null && c.championName == arg.value)
                    : null;
                if (champion != null)
                    target.args[arg.key] = champion;
                continue;
            }
            // Every other arg comes back as a string, whatever its type was at capture.
            target.args[arg.key] = arg.value;
        }
    }
}
