/*
 * Asset holding all training definitions, with a string-keyed dictionary built on first use for
 * lookups by Key.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TrainingDefinitions", menuName = "Training/Training Definitions List")]
public class TrainingDefinitionsList : ScriptableObject
{
    [SerializeField]
    private List<TrainingDefinitionSO> trainingsList = new List<TrainingDefinitionSO>();

    // Runtime lookup cache (not serialized, rebuilt on demand)
    private Dictionary<string, TrainingDefinitionSO> _lookup;

    /// <summary>
    /// Entries that are null or have an empty Key are skipped, and TryAdd keeps the first
    /// definition when keys repeat. Once built, the dictionary is reused, so later edits to
    /// trainingsList are not seen.
    /// </summary>
    public void Initialize()
    {
        // If already built, trust it (singleton asset persistence)
        if (_lookup != null) return;

        _lookup = new Dictionary<string, TrainingDefinitionSO>();
        foreach (var training in trainingsList)
        {
            if (training != null && !string.IsNullOrEmpty(training.Key))
            {
                _lookup.TryAdd(training.Key, training);
            }
        }
    }

    /// <summary>
    /// Tries an exact match first; otherwise a key ending in "_SURVIVAL" retries without it, e.g.
    /// "AIM_BOOSTER_SURVIVAL" returns the "AIM_BOOSTER" entry. Unknown keys log a warning and
    /// return null.
    /// </summary>
    public TrainingDefinitionSO GetTraining(string key)
    {
        Initialize();

        if (_lookup.TryGetValue(key, out var training))
        {
            return training;
        }

        // Fallback: a Survival key falls back to its base training
        if (key.EndsWith("_SURVIVAL"))
        {
            string baseKey = key.Replace("_SURVIVAL", "");
            if (_lookup.TryGetValue(baseKey, out var baseTraining))
            {
                return baseTraining;
            }
        }

        Debug.LogWarning($"[TrainingDefinitionsList] Key not found: {key}");
        return null;
    }

    public List<TrainingDefinitionSO> TrainingsList => trainingsList;
}
