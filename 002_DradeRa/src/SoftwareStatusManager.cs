/*
 * Tracks whether the app may run by listening to the Firestore document SoftwareStatus/<build
 * mode>. LoadSoftwareStatusAsync sets the status to LOADING, registers the listener and returns a
 * task. The first snapshot completes that task. Every snapshot, including later live updates,
 * recomputes CurrentStatus, and each assignment raises OnSoftwareStatusUpdated. The status data
 * parsed from the latest existing document is kept for callers.
 */
using System.Threading.Tasks;
using UnityEngine;
using Firebase.Firestore;
using System.Collections.Generic;
using Newtonsoft.Json;
using static Delegates;

public static class SoftwareStatusManager
{
    private static SoftwareStatusManager.SoftwareStatus _currentStatus = SoftwareStatusManager.SoftwareStatus.NOT_LOADED;
    private static SoftwareStatusData _softwareStatusData = new SoftwareStatusData();
    public enum SoftwareStatus
    {
        NOT_LOADED = -1,
        LOADING = 0,
        SOFTWARE_OK = 1,
        OUTDATED_VERSION = 2,
        MAINTENANCE = 3,
        CONNECTION_ERROR = 4
    }
    /// <summary>
    /// Fired on every assignment to CurrentStatus, even when the value does not change.
    /// </summary>
    public static VoidTDelegate<SoftwareStatus> OnSoftwareStatusUpdated;

    public static SoftwareStatus CurrentStatus
    {
        get => _currentStatus;
        private set
        {
            _currentStatus = value;
            OnSoftwareStatusUpdated?.Invoke(_currentStatus);
        }
    }

    public static SoftwareStatus GetSoftwareState() => CurrentStatus;
    public static SoftwareStatusData SoftwareStatusData => _softwareStatusData;

    /// <summary>
    /// Maintenance is checked before the version, so a document that is both in maintenance and
    /// newer than this build yields MAINTENANCE. A missing document leaves the previous
    /// _softwareStatusData in place.
    /// </summary>
    private static SoftwareStatusManager.SoftwareStatus ProcessSoftwareData(DocumentSnapshot documentSnapshot)
    {
        if (documentSnapshot == null || !documentSnapshot.Exists)
        {
            Debug.LogError(">>>SoftwareStatusManager: Software Status document snapshot doesn't exist");
            return SoftwareStatus.CONNECTION_ERROR;
        }

        Dictionary<string, object> softwareDataDictionary = documentSnapshot.ToDictionary();
        _softwareStatusData = new SoftwareStatusData(softwareDataDictionary);

        if (_softwareStatusData.InMaintenance)
            return SoftwareStatus.MAINTENANCE;

        if (!VersionUtilities.IsCurrentVersionUpToDate(_softwareStatusData.Version))
            return SoftwareStatus.OUTDATED_VERSION;

        return SoftwareStatus.SOFTWARE_OK;
    }

    private static void StartListeningToSoftwareStatus()
    {
        CurrentStatus = SoftwareStatus.LOADING;

        Debug.Log($">>> Starting software status listener for mode: {VersionUtilities.GetCurrentBuildMode()}. Time: {Time.realtimeSinceStartup}");

        FirebaseFirestore.DefaultInstance.Collection("SoftwareStatus")
            .Document(VersionUtilities.GetCurrentBuildMode())
            .Listen(HandleSoftwareDataReloaded);
    }

    private static void HandleSoftwareDataReloaded(DocumentSnapshot snapshot)
    {
        if (snapshot == null)
        {
            Debug.LogError($">>> {nameof(SoftwareStatusManager)}: Snapshot received is null. Time {Time.realtimeSinceStartup}");
            CurrentStatus = SoftwareStatusManager.SoftwareStatus.CONNECTION_ERROR;
            // TrySetResult only succeeds the first time. Later snapshots update CurrentStatus and
            // the event but cannot complete the task again.
            _softwareStatusTcs?.TrySetResult(CurrentStatus);
            return;
        }

        Debug.Log($">>> {nameof(SoftwareStatusManager)}: Software snapshot received. Time {Time.realtimeSinceStartup}. " +
        $"IsFromCache: {snapshot.Metadata.IsFromCache}, Exists: {snapshot.Exists}, ID: {snapshot.Id}, Path: {snapshot.Reference.Path}");

        CurrentStatus = ProcessSoftwareData(snapshot);
        _softwareStatusTcs?.TrySetResult(CurrentStatus);
    }

    /// <summary>
    /// Shared between LoadSoftwareStatusAsync and the listener callback. It is replaced only when
    /// absent or already completed, so callers that arrive while a load is pending all await the
    /// same task.
    /// </summary>
    private static TaskCompletionSource<SoftwareStatus> _softwareStatusTcs = null;

    public static Task<SoftwareStatusManager.SoftwareStatus> LoadSoftwareStatusAsync()
    {
        if (_softwareStatusTcs == null || _softwareStatusTcs.Task.IsCompleted)
        {
            _softwareStatusTcs = new TaskCompletionSource<SoftwareStatus>();
        }

        // Each call registers a new listener through Listen.
        StartListeningToSoftwareStatus();

        // Return the task, which will be completed once the background process finishes
        return _softwareStatusTcs.Task;
    }

}
