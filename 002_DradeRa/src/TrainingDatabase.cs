/*
 * Static entry point that lazily loads the TrainingDefinitionsList asset from Resources and hands
 * out per-call copies of training definitions, with the mode set from the key.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TrainingDatabase
{
    /// <summary>
    /// Stays null until the first public call runs LoadDatabase, and remains null if the asset is
    /// absent.
    /// </summary>
    private static TrainingDefinitionsList _instance;
    private const string RESOURCE_PATH = "TrainingDefinitions";

    // Main Access Method
    public static TrainingDefinitionSO GetTraining(string key)
    {
        if (_instance == null)
        {
            LoadDatabase();
        }

        // Robustness:
        // 1. Check if this is a SURVIVAL key
        bool isSurvival = key.Contains("_SURVIVAL");

        // 2. Determine Base Key (e.g. "AIM_BOOSTER_SURVIVAL" -> "AIM_BOOSTER")
        string baseKey = key;
        if (isSurvival)
        {
            // Replace removes every "_SURVIVAL" occurrence, so the base lookup never sees the
            // suffix.
            baseKey = key.Replace("_SURVIVAL", "");
        }

        // 3. Fetch Base SO
        TrainingDefinitionSO baseSO = _instance.GetTraining(baseKey);

        if (baseSO == null)
        {
            Debug.LogError($"[TrainingDatabase] Could not find training for key: {key} (Base: {baseKey})");
            return null;
        }

        // 4. Create Instance for Current State
        TrainingDefinitionSO instanceSO = Object.Instantiate(baseSO);
        // The mode is set on the copy, so the shared asset's _currentMode stays untouched and each
        // caller keeps its own mode.
        instanceSO.SetCurrentMode(isSurvival ? TaskModes.SURVIVAL : TaskModes.TRAINING);

        return instanceSO;
    }

    // Overload for TrainingKey enum support
    public static TrainingDefinitionSO GetTraining(TrainingKey key)
    {
        return GetTraining(key.ToString());
    }
    public static bool HasCustomMode(TrainingKey key)
    {
        if (_instance == null)
        {
            LoadDatabase();
        }

        // Returns false when the asset is missing instead of looking anything up.
        if (_instance == null) return false;

        // Check the base training key
        string baseKeyStr = EasingUtil.GetBaseTrainingKey(key).ToString();
        var baseSO = _instance.GetTraining(baseKeyStr);

        return baseSO != null && baseSO.HasCustomMode;
    }

    public static List<TrainingDefinitionSO> GetAllTrainings()
    {
        // Loads once, then returns the asset's own list rather than a copy.
        if (_instance == null) LoadDatabase();
        return _instance.TrainingsList;
    }

    private static void LoadDatabase()
    {
        _instance = Resources.Load<TrainingDefinitionsList>(RESOURCE_PATH);
        if (_instance == null)
        {
            Debug.LogError($"[TrainingDatabase] Missing Asset at Resources/{RESOURCE_PATH}");
            return;
        }
        _instance.Initialize();
    }
}
