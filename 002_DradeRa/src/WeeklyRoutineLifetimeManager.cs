/*
 * Holds the player's current weekly routine and decides at load time whether to restore it from
 * the stored document, generate a new one, or send the player back to configuration. A stored
 * routine that is already finished moves the tailored routine back to EvaluationPending. A routine
 * that fails to load is regenerated and saved at once. It also reloads training properties in
 * routine items and the global training list when a training's config data changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

public class WeeklyRoutineLifetimeManager
{
    private WeeklyRoutine _weeklyRoutine;
    public WeeklyRoutine WeeklyRoutine => _weeklyRoutine;

    public WeeklyRoutineLifetimeManager()
    {
        // The removal only affects this instance's own handler, which a fresh object has not
        // subscribed yet, so each instance ends up subscribed exactly once.
        TrainingConfig.OnTrainingConfigDataUpdated -= UpdateRoutineItemsLevels;
        TrainingConfig.OnTrainingConfigDataUpdated += UpdateRoutineItemsLevels;
    }
    
    public async Task CheckWeeklyRoutine(DocumentSnapshot tailoredRoutineDocumentSnapshot)
    {
        Debug.Log(">>> ========== Checking Weekly Routine ==========");
        // A missing document generates a routine without changing the status or saving.
        if (!tailoredRoutineDocumentSnapshot.Exists)
        {
            Debug.LogError("Tailored Routine Document Snapshot doesn't exist.");
            CreateWeeklyRoutine();
            return;
        }

        Dictionary<string, object> weeklyRoutineDictionary =
            FSConverter.ToDictionary("WeeklyRoutine", tailoredRoutineDocumentSnapshot.ToDictionary(), true);

        // The stored routine counts as valid when "totalDays", "currentRoutineDay" and
        // "dayOfYearLastRoutineCompleted" are all present; their values are not checked.
        if (ExistsValidRoutine(weeklyRoutineDictionary))
        {
            await LoadWeeklyRoutineFromFirebase(weeklyRoutineDictionary);
        }
        else
        {
            Debug.Log(">>> Doesn't exist valid routine in database.");
            if (IsUserRoutineDataSet())
            {
                Debug.Log(">>> Routine Data Is Set, so should create a weekly routine.");
                CreateWeeklyRoutine();
            }
            else
            {
                // Without a configuration, the status drops back to ConfigurationPending and that
                // is saved.
                TailoredRoutineManager.SetStatusManually(TailoredRoutineManager.Status.ConfigurationPending);
            }
        }
    }

    public void CreateWeeklyRoutine()
    {
        Debug.Log(">>>WeeklyRoutineManager: --- Creating new Routine ---");
        // The generator returns null for an incomplete config or a missing template, which leaves
        // _weeklyRoutine null.
        _weeklyRoutine = WeeklyRoutineGenerator.GenerateWeeklyRoutine(PlayerDB.userData.weeklyRoutineUserConfig);
    }

    public void SendRoutineFinishedAnalytics(DailyRoutine routine)
    {
        if (routine == null)
        {
            Debug.LogError(">>>Routine sent for analytics is null!");
            return;
        }
        
        AnalyticsUg.RoutineDayFinished(routine);
    }
    
    private async Task LoadWeeklyRoutineFromFirebase(Dictionary<string, object> routineDictionary)
    {
        Debug.Log(">>>LoadWeeklyRoutineFromFirebase: Loading Weekly Routine.");
        try
        {
            // A fresh object replaces any previous routine before Deserialize runs; if the load
            // throws, the catch block replaces this partly filled routine.
            _weeklyRoutine = new WeeklyRoutine();
            _weeklyRoutine.Deserialize(routineDictionary);
            if (_weeklyRoutine.IsCompleted())
            {
                Debug.Log(">>>Routine completed! Setting back to Evaluation Pending");
                // This regenerates the evaluation routine and saves status, while _weeklyRoutine
                // still holds the finished routine.
                TailoredRoutineManager.SetStatusManually(TailoredRoutineManager.Status.EvaluationPending);
            }
            
        }
        catch (Exception e)
        {
            Debug.LogError($">>>WeeklyRoutineManager-LoadWeeklyRoutineFromFirebase: " + e.Message + " | Trace: " + e.StackTrace);
            Debug.Log(">>>WeeklyRoutineManager: Routine Deserialization failed: Creating new routine.");
            CreateWeeklyRoutine();
            // Saves right away so the regenerated routine replaces the unreadable one in the
            // document.
            await TailoredRoutineManager.SaveCurrentStatus();
        }
    }

    public Dictionary<string, object> RetrieveDictionaryToSerialize()
    {
        Dictionary<string, object> dictionaryToSave = new Dictionary<string, object>();

        // Throws when no routine exists; SaveCurrentStatus catches that and saves the status
        // alone.
        _weeklyRoutine.Serialize(dictionaryToSave);

        return dictionaryToSave;
    }

    private bool ExistsValidRoutine(Dictionary<string, object> weeklyRoutineDictionary)
    {
        Debug.Log("WeeklyRoutineManager: Checking if should create weekly routine");

        try
        {
            if (!weeklyRoutineDictionary.ContainsKey("totalDays"))
            {
                Debug.Log("WeeklyRoutineManager: Couldn't find totalDays key. Should Create Weekly Routine");
                return false;
            }

            if (!weeklyRoutineDictionary.ContainsKey("currentRoutineDay")
                || !weeklyRoutineDictionary.ContainsKey("dayOfYearLastRoutineCompleted"))
            {
                Debug.Log(
                    "WeeklyRoutineManager: Couldn't find current routine day or last login day. Should Create Weekly Routine");
                return false;
            }

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(">>>WeeklyRoutineManager: Error Checking if should create new routine: " + e.Message +
                           " || " + e.StackTrace);
            return false;
        }
    }

    /// <summary>
    /// Counts a day as elapsed when the stored "lastLoginDay" differs from today's day of year,
    /// then reports completion once currentRoutineDay reaches totalDays - 1. Example: totalDays 7,
    /// currentRoutineDay 5 and a different login day give 6, which is not below 6, so it returns
    /// true. Missing keys read as 0, which also returns true.
    /// </summary>
    private static bool IsRoutineCompleted(Dictionary<string, object> weeklyRoutineDictionary)
    {
        int totalDaysOfRoutine = FSConverter.ToInt("totalDays", weeklyRoutineDictionary, 0, true);
        int currentRoutineDay = FSConverter.ToInt("currentRoutineDay", weeklyRoutineDictionary, 0, true);
        int lastUpdateTime = FSConverter.ToInt("lastLoginDay", weeklyRoutineDictionary, 0, true);

        // Check if last login day is different from today's day
        if (lastUpdateTime != DateTimeOffset.Now.DayOfYear)
        {
            // Add a routine day
            currentRoutineDay += 1;
        }

        bool shouldCreateNewRoutine = currentRoutineDay < totalDaysOfRoutine - 1;

        Debug.Log("WeeklyRoutineManager: Checking if should create routine from stored currentRoutineDay");
        Debug.Log(
            $"WeeklyRoutineManager: CurrentRoutineDay: {currentRoutineDay}. Total days: {totalDaysOfRoutine}. Has Days Left: {shouldCreateNewRoutine}");

        return !shouldCreateNewRoutine;
    }

    public bool IsUserRoutineDataSet()
    {
        return PlayerDB.userData.weeklyRoutineUserConfig.IsRoutineDataSet();
    }

    public void SetRoutineAsTrainingList()
    {
        WeeklyRoutine.GetTodaysRoutine().SetRoutineAsTrainingList();
    }

    private void UpdateRoutineItemsLevels(TrainingConfigData modifiedTrainingData)
    {
        if (_weeklyRoutine == null)
            return;
        
        // Matches on the base training key, so a change to any variant of a training reloads
        // properties for every item sharing that base, across all days.
        foreach (DailyRoutine routine in _weeklyRoutine.GetRoutines())
        {
            foreach (var routineItem in routine.GetRoutineList())
            {
                if (routineItem.GetTrainingData.trainingTitle.trainingKey.GetBaseTrainingKey() == modifiedTrainingData.trainingTitle.trainingKey.GetBaseTrainingKey())
                {
                    routineItem.GetTrainingData.LoadTrainingProperties();
                }
            }
        }
        
        // User-selected trainings stop here; for other sources, global training list entries with
        // the same base key are reloaded too.
        if (modifiedTrainingData.trainingSource == TrainingSource.UserSelected)
            return;
        
        foreach (var trainingData in TrainingConfig.GetTrainingsList)
        {
            if (trainingData.trainingTitle.trainingKey.GetBaseTrainingKey() == modifiedTrainingData.trainingTitle.trainingKey.GetBaseTrainingKey())
            {
                trainingData.LoadTrainingProperties();
            }
        }
    }

    public void ResetRoutine()
    {
        Debug.Log("WeeklyRoutineManager: Resetting Weekly Routine.");
        // Regenerates from the current user config; this runs when the status is set to
        // RoutineReady.
        CreateWeeklyRoutine();
    }
}
