/*
 * Keeps personal save states in memory after reading every JSON file in the folder once, and
 * writes through to disk on each change. All methods run synchronously and return finished tasks,
 * so file errors in Save or Delete surface as exceptions from the call itself, while unreadable
 * files found during loading are logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Local single-user backend, the default for personal save states.
/// Each save state is one JSON file under <c>Application.persistentDataPath/CustomSaveStates</c>.
/// </summary>
public class LocalCustomSaveStateBackend : ICustomSaveStateBackend
{
    private readonly Dictionary<string, CustomSaveState> _cache = new Dictionary<string, CustomSaveState>();
    /// <summary>
    /// Set after the first directory scan, even if the folder is missing; later reads trust the
    /// cache.
    /// </summary>
    private bool _loaded;

    private static string Dir => Path.Combine(Application.persistentDataPath, "CustomSaveStates");

    private static string FilePath(string id) => Path.Combine(Dir, id + ".json");

    private void EnsureLoaded()
    {
        if (_loaded)
            return;
        _cache.Clear();
        if (Directory.Exists(Dir))
        {
            foreach (string file in Directory.GetFiles(Dir, "*.json"))
            {
                CustomSaveState state = ReadFile(file);
                // Entries are keyed by the id stored inside the file; files with no id are
                // skipped, and a later file with the same id replaces an earlier one.
                if (state != null && !string.IsNullOrEmpty(state.id))
                    _cache[state.id] = state;
            }
        }
        _loaded = true;
    }

    public Task<List<CustomSaveState>> GetAll(string trainingKey)
    {
        EnsureLoaded();
        List<CustomSaveState> result = _cache.Values
            .Where(s => string.IsNullOrEmpty(trainingKey) || s.trainingKey == trainingKey)
            .OrderBy(s => s.createdAt)
            .ToList();
        return Task.FromResult(result);
    }

    public Task<CustomSaveState> Get(string id)
    {
        if (string.IsNullOrEmpty(id))
            return Task.FromResult<CustomSaveState>(null);
        EnsureLoaded();
        return Task.FromResult(_cache.TryGetValue(id, out CustomSaveState state) ? state : null);
    }

    public Task Save(CustomSaveState state)
    {
        if (state == null || string.IsNullOrEmpty(state.id))
            return Task.CompletedTask;
        // Loading first means the one-time scan, which clears the cache, cannot run after this
        // entry is added.
        EnsureLoaded();
        _cache[state.id] = state;
        Directory.CreateDirectory(Dir);
        // Pretty-printed JSON of the public fields, in a file named after the id, e.g. id abc
        // gives abc.json.
        File.WriteAllText(FilePath(state.id), JsonUtility.ToJson(state, true));
        return Task.CompletedTask;
    }

    public Task Delete(string id)
    {
        if (string.IsNullOrEmpty(id))
            return Task.CompletedTask;
        EnsureLoaded();
        _cache.Remove(id);
        string path = FilePath(id);
        if (File.Exists(path))
            File.Delete(path);
        return Task.CompletedTask;
    }

    private static CustomSaveState ReadFile(string path)
    {
        if (!File.Exists(path))
            return null;
        try
        {
            return JsonUtility.FromJson<CustomSaveState>(File.ReadAllText(path));
        }
        catch (Exception e)
        {
            Debug.LogWarning(">>LocalCustomSaveStateBackend: Failed to read '" + path + "': " + e.Message);
            return null;
        }
    }
}
