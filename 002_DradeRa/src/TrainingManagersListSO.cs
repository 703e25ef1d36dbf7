/*
 * Older lookup table mapping each TrainingKey to a manager prefab and tutorial; both getters scan
 * the array in order.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "TrainingManagersList", menuName = "ScriptableObjects/Trainings/TrainingManagersList")]
[Obsolete("Use TrainingDefinitionSO.ManagerPrefab and TrainingDefinitionSO.Tutorial instead. This SO is being deprecated.")]
public class TrainingManagersListSO : ScriptableObject
{
    public TrainingManager[] KeyToManagerList;
    /// <summary>
    /// Returns the first entry whose key matches, so later duplicates are ignored; no match logs an
    /// error and returns null.
    /// </summary>
    public GameObject GetTrainingPrefab(TrainingKey trainingKey)
    {

        foreach (TrainingManager manager in KeyToManagerList)
        {
            if (manager.TrainingKey == trainingKey)
            {
                return manager.Manager;
            }
        }

        Debug.LogError($">>>{nameof(TrainingManagersListSO)}: Couldn't find Manager for training: {trainingKey}");
        return null;
    }

    /// <summary>
    /// Same search as GetTrainingPrefab but yields the tutorial, with the same first-match and null
    /// rules.
    /// </summary>
    public TrainingTutorial GetTutorial(TrainingKey trainingKey)
    {

        foreach (TrainingManager manager in KeyToManagerList)
        {
            if (manager.TrainingKey == trainingKey)
            {
                return manager.Tutorial;
            }
        }

        Debug.LogError($">>>{nameof(TrainingManagersListSO)}: Couldn't find tutorial for training: {trainingKey}");
        return null;
    }
}

/// <summary>
/// One row of the table; TrainingKey is what both getters match on.
/// </summary>
[Serializable]
public class TrainingManager
{
    public TrainingKey TrainingKey;
    public GameObject Manager;
    public TrainingTutorial Tutorial;
}
