/*
 * Loads per-training flags from a Firestore collection with one document per training, whose ID is
 * the key name. The flags go into five static lists, and locally disabled keys from a Resources
 * asset are added afterwards. Every query maps the key to its base key through
 * EasingUtil.GetBaseTrainingKey, so all variants share their base's flags. Before loading, every
 * training counts as available and none as new, beta, free or featured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

public static class TrainingStatus
{
    /// <summary>
    /// Checked with List.Contains. A key may appear in several lists, since each flag is read on
    /// its own.
    /// </summary>
    private static List<TrainingKey> _disabledTrainings = new List<TrainingKey>();
    private static List<TrainingKey> _newTrainings = new List<TrainingKey>();
    private static List<TrainingKey> _betaTrainings = new List<TrainingKey>();
    private static List<TrainingKey> _freeTrainings = new List<TrainingKey>();
    private static List<TrainingKey> _featuredTrainings = new List<TrainingKey>();

    public static async Task LoadTrainingStatus()
    {
        Debug.Log(">>>TrainingStatus: Loading training status...");

        FirebaseFirestore firestore = FirebaseFirestore.DefaultInstance;

        CollectionReference countryCodeRef = firestore.Collection("TrainingsUG_Live/26.11.2/Status");

        QuerySnapshot trainingsSnapshot = await countryCodeRef.GetSnapshotAsync(Source.Default);

        // Extract the document IDs from the snapshot
        foreach (DocumentSnapshot document in trainingsSnapshot.Documents)
        {
            // Document IDs that do not parse as a TrainingKey are logged and ignored.
            if (Enum.TryParse(document.Id, out TrainingKey trainingKey))
            {
                var fields = document.ToDictionary();

                // Only this flag passes true as the extra argument; the other four use the call
                // without it.
                if (!FSConverter.ToBool("enabled", fields, true))
                {
                    Debug.Log($">>>{nameof(TrainingStatus)}: Found DISABLED training in version: {trainingKey}");
                    _disabledTrainings.Add(trainingKey);
                }

                

                if (FSConverter.ToBool("new", fields))
                {
                    Debug.Log($">>>{nameof(TrainingStatus)}: Found NEW Training in version: {trainingKey}");
                    _newTrainings.Add(trainingKey);
                }

                if (FSConverter.ToBool("beta", fields))
                {
                    Debug.Log($">>>{nameof(TrainingStatus)}: Found BETA training in version: {trainingKey}");
                    _betaTrainings.Add(trainingKey);
                }
                if (FSConverter.ToBool("free", fields))
                {
                    Debug.Log($">>>{nameof(TrainingStatus)}: Found FREE training in version: {trainingKey}");
                    _freeTrainings.Add(trainingKey);
                }
                if (FSConverter.ToBool("featured", fields))
                {
                    Debug.Log($">>>{nameof(TrainingStatus)}: Found FEATURED training in version: {trainingKey}");
                    _featuredTrainings.Add(trainingKey);

                }
                
            }
            else
            {
                Debug.LogError($">>>TrainingDispatcher: Error parsing training ID: {document.Id}");
            }
        }

        
        Debug.Log($">>>TrainingStatus: Finished loading training status!");

        // Runs after the remote flags, so local data can only add disabled trainings and never
        // re-enable one.
        LoadLocallyDisabledTrainings();
    }

    private static void LoadLocallyDisabledTrainings()
    {
        // The asset must exist at this Resources path, because its list is read without a null
        // check.
        DisabledTrainingsSO disabledTrainingsSO = Resources.Load<DisabledTrainingsSO>("Trainings/DisabledTrainings");

        _disabledTrainings.AddRange(disabledTrainingsSO.DisabledTrainings);
    }

    public static List<TrainingKey> GetDisabledTrainings()
    {
        // Returns a copy, so callers cannot change the stored list.
        return new List<TrainingKey>(_disabledTrainings);
    }

    /// <summary>
    /// Available means the base key is not in the disabled list.
    /// </summary>
    public static bool IsTrainingAvailable(TrainingKey trainingKey)
    {
        return !_disabledTrainings.Contains(EasingUtil.GetBaseTrainingKey(trainingKey));
    }

    public static bool IsTrainingNew(TrainingKey trainingKey)
    {
        return _newTrainings.Contains(EasingUtil.GetBaseTrainingKey(trainingKey));
    }

    public static bool IsTrainingBeta(TrainingKey trainingKey)
    {
        return _betaTrainings.Contains(EasingUtil.GetBaseTrainingKey(trainingKey));
    }

    public static bool IsTrainingFree(TrainingKey trainingKey)
    {
        return _freeTrainings.Contains(EasingUtil.GetBaseTrainingKey(trainingKey));
    }

    public static bool IsTrainingFeatured(TrainingKey trainingKey)
    {
        return _featuredTrainings.Contains(EasingUtil.GetBaseTrainingKey(trainingKey));
    }
}
