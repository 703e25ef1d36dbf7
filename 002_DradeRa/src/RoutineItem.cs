/*
 * One training entry inside a routine. It creates the training data for its key and subscribes to
 * that training's completion. On completion it marks itself done, keeps the result ID, informs its
 * owning routine and saves the tailored routine status. The training source depends on the owning
 * routine's concrete type, so the routine must be set before training data is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoutineItem: IFSSerializable
{
    private TrainingConfigData _trainingData;
    public TrainingConfigData GetTrainingData => _trainingData;
    
    public TrainingKey GetTrainingKey => _trainingData.trainingTitle.trainingKey;

    private bool _isCompleted = false;

    /// <summary>
    /// Unavailable trainings count as resolved even when not completed, so IsResolved and
    /// IsCompleted can differ.
    /// </summary>
    public bool IsResolved => _isCompleted || !IsAvailable;
    public bool IsCompleted => _isCompleted;
    public bool IsAvailable => _isAvailable;

    private Routine _routine;

    private bool _isAvailable = true;

    private string _trainingResultID = "";

    /// <summary>
    /// Leaves training data unset; Deserialize must run before the key or data getters are used.
    /// </summary>
    public RoutineItem(Routine routine)
    {
        _routine = routine;
    }

    public RoutineItem(TrainingKey trainingKey, Routine routine)
    {
        _isCompleted = false;
        _routine = routine;
        CreateTrainingData(trainingKey, GetTrainingSourceBasedOnRoutineType());
    }

    public void Serialize(Dictionary<string,object> fs)
    {
        fs.Add("trainingKey", _trainingData.trainingTitle.trainingKey);
        fs.Add("level", _trainingData.level);
        fs.Add("realized", _isCompleted);
        fs.Add("available", _isAvailable);
        // The result ID is written only for completed items with a non-empty ID, which matches
        // Deserialize reading it only when "realized" is true.
        if (!string.IsNullOrEmpty(_trainingResultID) && _isCompleted)
            fs.Add("trainingResultID", _trainingResultID);
    }

    private TrainingSource GetTrainingSourceBasedOnRoutineType()
    {
        if (_routine == null)
        {
            Debug.LogError(">>>RoutineItem doesn't have a routine assigned!");
            return TrainingSource.WeeklyRoutine;
        }
        switch (_routine)
        {
            case DailyRoutine:
                return TrainingSource.WeeklyRoutine;
            case EvaluationRoutine:
                return TrainingSource.EvaluationRoutine;
            default:
                return TrainingSource.UserSelected;
        }
    }

    public void Deserialize(Dictionary<string,object> fs)
    {
        CreateTrainingData((TrainingKey)FSConverter.ToInt("trainingKey", fs, 0, true),  GetTrainingSourceBasedOnRoutineType());
        _isCompleted = FSConverter.ToBool("realized", fs, false, true);

        if(_isCompleted)
        {
            _trainingResultID = FSConverter.ToString("trainingResultID", fs, "", true);
        }

        // Availability is recomputed from the current training status, so the saved "available"
        // flag is never read back.
        _isAvailable = TrainingStatus.IsTrainingAvailable(_trainingData.trainingTitle.trainingKey);
    }
    
    private void CreateTrainingData(TrainingKey key, TrainingSource trainingSource)
    {
        _trainingData = new TrainingConfigData(key, trainingSource);
        _trainingData.OnTrainingCompleted += RoutineItemCompleted;
    }

    private void RoutineItemCompleted(ResultData trainingResult)
    {
        Debug.Log($"Routine {GetTrainingKey} completed. Saving WeeklyRoutine.");

        _isCompleted = true;
        _trainingResultID = trainingResult.TrainingResultID;
        
        // A failure in the routine's handler is logged and swallowed so the status save below
        // still runs.
        try
        {
            _routine.OnRoutineItemCompleted(trainingResult);
        }
        catch (Exception e)
        {
            Debug.LogError($">>>RoutineItem: Error handling the completion of {GetTrainingKey}: {e.Message} | Trace: {e.StackTrace}");    
        }

        TailoredRoutineManager.SaveCurrentStatus();
    }

    public void MarkCompleted()
    {
        _isCompleted = true;
        // Passes null result data and stores no result ID; unlike a real completion, no status
        // save follows.
        _routine.OnRoutineItemCompleted(null);
    }
}
