/*
 * Keeps static counts of completed trainings. Initialize zeroes both counters and loads the
 * all-time total from the user's Firestore Stats/overview document. AddTraining raises both counts
 * locally and fires OnFinishedTraining.
 */
using System;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

/// <summary>
/// Static class for tracking the user's training completion count.
/// </summary>
public static class TrainingTracker
{
    private static int _totalUserTrainings;
    private static int _currentSessionTrainings;

    public static int TotalUserTrainings => _totalUserTrainings;
    public static int CurrentSessionTrainings => _currentSessionTrainings;


    public static Delegates.VoidVoidDelegate OnFinishedTraining;

    private const string TOTAL_TRAININGS_VARIABLE = "totalTrainings";


    public static async Task Initialize()
    {
        // Both counters restart at 0 on every call, so the session count starts over too.
        _totalUserTrainings = 0;
            _currentSessionTrainings = 0;

        try
        {
            var statsDoc = await FirebaseFirestore.DefaultInstance
                .Collection("v3_Users")
                .Document(PlayerDB.PLAYER_KEY)
                .Collection("Stats")
                .Document("overview")
                .GetSnapshotAsync();

            // A missing document or a failed read leaves the total at 0, and errors are logged
            // rather than rethrown.
            if (statsDoc.Exists)
            {
                var statsData = statsDoc.ToDictionary();
                _totalUserTrainings = FSConverter.ToInt(TOTAL_TRAININGS_VARIABLE, statsData, 0, false);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(">>>TrainingTracker: Error loading Stats/overview. " + e.Message);
        }

        Debug.Log($">>>TrainingTracker: Initialized. Total user trainings: {_totalUserTrainings}");
    }

    /// <summary>
    /// Add a completed training result
    /// </summary>
    public static Task AddTraining(ResultData result)
    {
        // Counts only in memory: nothing is written to Firestore here, and the returned task is
        // already complete.
        _totalUserTrainings++;
        _currentSessionTrainings++;

        OnFinishedTraining?.Invoke();

        return Task.CompletedTask;
    }
}
