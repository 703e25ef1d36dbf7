/*
 * A static entry point that tracks which stage the player's tailored routine is in: configuration,
 * evaluation or weekly routine. Initialize must finish before the routines are used. It reads the
 * stored status from the player's Firestore document, forces configuration when the user config is
 * incomplete, and hands the snapshot to the evaluation manager or the weekly lifetime manager.
 * SetStatusManually prepares the routine for the new stage, raises the change event, and writes
 * the status plus the active routine back to the same document.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

public static class TailoredRoutineManager
{
    /// <summary>
    /// Raised from the CurrentStatus setter on every assignment, even when the value doesn't
    /// change.
    /// </summary>
    public static Delegates.VoidTDelegate<Status> OnTailoredRoutineStatusChanged;

    public enum Status
    {
        None = 0,
        ConfigurationPending,
        EvaluationPending,
        RoutineReady
    }

    private static Status _status = Status.None;
    private const Status DEFAULT_STATUS = Status.ConfigurationPending;

    public static Status CurrentStatus
    {
        get => _status;
        private set
        {
            _status = value;
            OnTailoredRoutineStatusChanged?.Invoke(_status);
        }
    }

    private static TailoredRoutineEvaluationManager _evaluationManager = new TailoredRoutineEvaluationManager();
    private static WeeklyRoutineLifetimeManager _weeklyRoutineLifetimeManager = new WeeklyRoutineLifetimeManager();

    public static WeeklyRoutine WeeklyRoutine => _weeklyRoutineLifetimeManager.WeeklyRoutine;
    public static Routine EvaluationRoutine => _evaluationManager.EvaluationRoutine;
    
    /// <summary>
    /// Returns the manager in any state and only logs an error outside RoutineReady, so an early
    /// caller may get a manager whose routine was never created.
    /// </summary>
    public static WeeklyRoutineLifetimeManager WeeklyRoutineLifetimeManager
    {
        get
        {
            if (_status != Status.RoutineReady)
                Debug.LogError(
                    "Accessing Routine Manager when TailoredRoutine is not set into Routine Ready state.");
            
            return _weeklyRoutineLifetimeManager;
        }
    }
    
    public static async Task Initialize()
    {
        try
        {
            Debug.Log($">>>Initializing Tailored Routine Manager...");

            DocumentReference docReference = FirebaseFirestore.DefaultInstance
                .Collection("v3_WeeklyRoutines")
                .Document(PlayerDB.PLAYER_KEY);

            DocumentSnapshot initSnapshot = await docReference.GetSnapshotAsync();

            // A missing document or a missing "status" key resolves to ConfigurationPending.
            CurrentStatus = LoadStatus(initSnapshot);
            Debug.Log($">>>Initialized Tailored Routine Manager with status: {_status}");
            
            // Handles a stored stage the local config can't support, for example RoutineReady
            // saved while the user config is incomplete; the stored routine data is then ignored.
            if (CurrentStatus != Status.ConfigurationPending && !PlayerDB.userData.weeklyRoutineUserConfig.IsRoutineDataSet())
            {
                Debug.LogWarning(">>>Routine configuration is not set properly. Forcing back to Configuration.");
                CurrentStatus = Status.ConfigurationPending;
            }

            switch (CurrentStatus)
            {
                case Status.EvaluationPending:
                    _evaluationManager.Initialize(initSnapshot);
                    break;
                case Status.RoutineReady:
                    await _weeklyRoutineLifetimeManager.CheckWeeklyRoutine(initSnapshot);
                    break;
                case Status.ConfigurationPending:
                    break;
                default:
                    Debug.Log(">>>Tailored Routine Manager not initialized properly. ");
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("There was an error Initializing Tailored Routine: " + e.Message);
        }
    }

    public static void SetWeeklyRoutineConfiguration(WeeklyRoutineUserConfig weeklyRoutineUserConfig)
    {
        // An incomplete configuration leaves the status unchanged.
        if (!weeklyRoutineUserConfig.IsRoutineDataSet())
        {
            return;
        }

        SetStatusManually(Status.EvaluationPending);
    }

    public static void SetStatusManually(Status status)
    {
        Debug.Log($">>>Setting Tailored Routine Status manually. Status: {status}");
        try
        {
            // Preparation runs before the status changes so the event and the save see the new
            // routine; other statuses need no preparation. If preparation fails, the error is
            // logged and the status is still applied and saved.
            switch (status)
            {
                case Status.EvaluationPending:
                    _evaluationManager.Reset();
                    break;
                case Status.RoutineReady:
                    _weeklyRoutineLifetimeManager.ResetRoutine();
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(
                $">>>Tailored Routine Manager: Error preparing status {status}: {e.Message} | Trace: {e.StackTrace}");
        }

        CurrentStatus = status;
        // The returned task is not awaited here, so the write finishes in the background and logs
        // its own errors.
        SaveCurrentStatus();
    }

    public static async Task SaveCurrentStatus()
    {
        Debug.Log(">>>Should save routine status.");
        Dictionary<string, object> dictionaryToSave = new Dictionary<string, object>();

        dictionaryToSave.Add("status", CurrentStatus.ToString()); // Always add current status

        try
        {
            // Only the active stage's routine is stored, and SetAsync replaces the whole document,
            // so the other stage's data is dropped on each save. None and ConfigurationPending
            // save the status alone.
            switch (CurrentStatus)
            {
                case Status.EvaluationPending:
                    var dictionaryEvaluationRoutine = _evaluationManager.RetrieveDictionaryToSerialize();
                    dictionaryToSave.Add("EvaluationRoutine", dictionaryEvaluationRoutine);
                    break;
                case Status.RoutineReady:
                    var dictionaryTailoredRoutine = _weeklyRoutineLifetimeManager.RetrieveDictionaryToSerialize();
                    dictionaryToSave.Add("WeeklyRoutine", dictionaryTailoredRoutine);
                    break;
            }
        }
        catch (Exception e)
        {
            // A serialization failure still lets the status-only document be written.
            Debug.LogError(
                $">>>Tailored Routine Manager: Couldn't serialize the routine for status {CurrentStatus}: {e.Message} | Trace: {e.StackTrace}");
        }

        Debug.Log($">>> Tailored Routine Manager: SAVING TAILORED ROUTINE STATUS ({CurrentStatus}) to Firestore.");
        
        try
        {
            await FirebaseFirestore.DefaultInstance
                .Collection("v3_WeeklyRoutines")
                .Document(PlayerDB.PLAYER_KEY)
                .SetAsync(dictionaryToSave);
        }
        catch (Exception e)
        {
            Debug.LogError(">>>There was an error updating Tailored Routine State: " + e.Message);
        }
    }

    private static Status LoadStatus(DocumentSnapshot routineDocumentSnapshot)
    {
        if (!routineDocumentSnapshot.Exists)
        {
            return Status.ConfigurationPending;
        }

        return FSConverter.ToEnum<Status>("status", routineDocumentSnapshot.ToDictionary(),
            Status.ConfigurationPending, true);
    }
}
