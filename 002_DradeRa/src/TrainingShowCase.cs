/*
 * Caches a video URL for each training, read from a single Firestore document whose field names
 * are TrainingKey names. LoadVideos must finish before the lookups return anything. A missing key
 * gives an empty string from GetVideoURL, or an error log and no browser from
 * OpenTrainingVideoInBrowser.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

public static class TrainingShowCase
{
    private static Dictionary<TrainingKey, string> trainingsVideoURL = new Dictionary<TrainingKey, string>();

    public static async Task LoadVideos()
    {
        Debug.Log(">>>TrainingShowCase: Loading showcase videos...");

        // Cleared first so that a reload replaces the cache instead of adding to it.
        trainingsVideoURL.Clear();

        FirebaseFirestore firestore = FirebaseFirestore.DefaultInstance;
        DocumentReference versionDocRef = firestore.Collection("WebGuides").Document("TrainingsShowcase");

        // Get the document snapshot.
        DocumentSnapshot documentSnapshot = await versionDocRef.GetSnapshotAsync(Source.Default);

        foreach (var item in documentSnapshot.ToDictionary())
        {
            // Fields that do not parse are logged and skipped. Enum.TryParse also accepts numeric
            // strings.
            if (!Enum.TryParse(item.Key, out TrainingKey trainingKey))
            {
                Debug.LogError($">>>TrainingShowCase: There was an error loading training showcase from: {item.Key}. Its not a valid TrainingKey. Not loading.");
                continue;
            }
            // Each value is stored through ToString, whatever its Firestore type.
            trainingsVideoURL.Add(trainingKey, item.Value.ToString());
        }

        Debug.Log($">>>{nameof(TrainingShowCase)}: Loaded {trainingsVideoURL.Count} video's URLs.");
    }

    public static string GetVideoURL(TrainingKey key)
    {

        if (trainingsVideoURL.TryGetValue(key, out string value))
        {
            return value;
        }
        else
        {
            Debug.LogWarning($"The key: '{key}' wasn't found in the dictionary");
            return string.Empty;

        }
    }

    public static void OpenTrainingVideoInBrowser(TrainingKey key)
    {
        if (trainingsVideoURL.TryGetValue(key, out string value))
        {
            Application.OpenURL(value);
        }
        else
        {
            Debug.LogError($"The key: '{key}' wasn't found in the dictionary");
        }
    }
}
