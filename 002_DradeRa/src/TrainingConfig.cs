/*
 * Static queue of training configurations whose first entry is the current training. SetTraining
 * replaces the queue with one entry, AddTrainingToList appends, and
 * RemoveCurrentTrainingFromTrainingList drops the head, logging an error and returning false when
 * the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TrainingConfig
{
    public static Delegates.VoidTDelegate<TrainingConfigData> OnTrainingConfigDataUpdated;

    public static bool isEditingConfig = false;

    private static List<TrainingConfigData> _trainings = new List<TrainingConfigData>();

    public static int TrainingsCount => _trainings.Count;
    /// <summary>
    /// Returns the live list, so changes made through it alter the queue.
    /// </summary>
    public static List<TrainingConfigData> GetTrainingsList => _trainings;

    public static Dictionary<string, object> PendingTestData = null;

    public static TrainingConfigData GetCurrentTrainingData()
    {
        if (_trainings.Count > 0)
            return _trainings[0];

        return null;
    }

    public static void ClearTrainingList()
    {
        _trainings.Clear();
    }

    public static void SetTraining(TrainingConfigData trainingConfigData)
    {
        ClearTrainingList();
        _trainings.Add(trainingConfigData);
    }

    public static void SetTrainingList(List<TrainingConfigData> trainingList)
    {
        // Adopts the caller's list itself, so later edits on either side are shared; null keeps
        // the current list.
        if (trainingList != null)
            _trainings = trainingList;
    }

    public static void AddTrainingToList(TrainingConfigData trainingConfigData)
    {
        _trainings.Add(trainingConfigData);
    }

    public static bool RemoveCurrentTrainingFromTrainingList()
    {
        if (_trainings.Count > 0)
        {
            _trainings.RemoveAt(0);
            return true;
            
        }
        
        Debug.LogError(">>> Trying to remove a training, but the list is empty");
        return false;
    }

    public static bool HasMultipleTrainings()
    {
        return _trainings.Count > 1;
    }
}
