/*
 * Keeps an in-memory cache of training config records for each config type, mirrored from
 * Firestore collections. A full load fills the cache, and GetTrainingConfiguration reads only the
 * cache. A save fills missing relevel fields from the cache and stores the record in the cache at
 * once. It then writes inside a Firestore transaction that merges with the server document, one
 * save at a time, and folds the merged result back into the cache. ApplyRelevel and
 * ClearRelevelNotice work directly on the Standard document of a base training key, and every
 * document ID is a base key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

public static class FirebaseTrainingConfigs
{
    /// <summary>
    /// Each list starts empty. A full load replaces each list object, so a list obtained earlier
    /// from GetConfigs no longer reflects the cache after a reload.
    /// </summary>
    private static readonly Dictionary<TrainingConfigType, List<TrainingConfigFileSaveData>> _configsByType = new()
    {
        { TrainingConfigType.Routine, new List<TrainingConfigFileSaveData>() },
        { TrainingConfigType.Standard, new List<TrainingConfigFileSaveData>() }
    };
    
    /// <summary>
    /// ReloadPaths rebuilds this map at each full load, so the FirestoreCollections values are read
    /// again then; saves and relevels use the paths read last.
    /// </summary>
    private static Dictionary<TrainingConfigType, string> _collectionPaths = new ()
    {
        { TrainingConfigType.Routine, FirestoreCollections.USER_ROUTINE_TRAININGS_CONFIGS_COLLECTION },
        { TrainingConfigType.Standard, FirestoreCollections.USER_STANDARD_TRAININGS_CONFIG_COLLECTION },
    };

    // Serializes writes and cache updates so concurrent saves cannot race and lose updates.
    private static readonly SemaphoreSlim _writeLock = new(1, 1);

    /// <summary>
    /// True only when the last full load read the Standard collection without error;
    /// FirebaseTrainingSerializer checks it before persisting a migrated record.
    /// </summary>
    public static bool IsStandardLoaded { get; private set; }
    
    /// <summary>
    /// Returns the same list that SaveTrainingDataLocal edits, so iterating it while saving fails;
    /// RaiseToEvaluation copies it with ToList for that reason.
    /// </summary>
    public static IReadOnlyList<TrainingConfigFileSaveData> GetConfigs(TrainingConfigType type) {
        return _configsByType[type];
    }

    public static async Task LoadAllTrainingConfigsFromFirebase() {
        // Reset first, so a load that fails partway leaves it false.
        IsStandardLoaded = false;
        
        try {
            Debug.Log(">>>FirebaseTrainingConfigs: Loading configs...");
            ReloadPaths();

            // A config type with no entry in _collectionPaths makes the lookup throw, and the
            // catch below then ends the whole load.
            var configTypes = ((TrainingConfigType[])Enum.GetValues(typeof(TrainingConfigType))).Cast<TrainingConfigType>();
            foreach (var type in configTypes) {
                var loaded = await LoadTrainingConfigurations(_collectionPaths[type]);
                // A failed read returns null, and that type's cache is then emptied rather than
                // keeping its older records.
                _configsByType[type] = loaded ?? new List<TrainingConfigFileSaveData>();
                if (type == TrainingConfigType.Standard) {
                    IsStandardLoaded = loaded != null;
                }
            }

            Debug.Log($">>>FirebaseTrainingConfigs: Loaded configs correctly!");
        }
        catch (Exception e) {
            Debug.LogError($">>>FirebaseTrainingConfigs: There was an error loading Firebase Training Configs. Message: {e.Message}");
        }
    }
    
    private static void ReloadPaths() {
        _collectionPaths = new() {
            { TrainingConfigType.Routine, FirestoreCollections.USER_ROUTINE_TRAININGS_CONFIGS_COLLECTION },
            { TrainingConfigType.Standard, FirestoreCollections.USER_STANDARD_TRAININGS_CONFIG_COLLECTION },
        };
    }

    /// <summary>
    /// Returns null only when the read throws, which callers treat as not loaded; an empty or fully
    /// invalid collection gives an empty list.
    /// </summary>
    private static async Task<List<TrainingConfigFileSaveData>> LoadTrainingConfigurations(string collectionPath) {
        var result = new List<TrainingConfigFileSaveData>();
        try {
            var db = FirebaseFirestore.DefaultInstance;
            var collectionRef = db.Collection(collectionPath);
            var snapshot = await collectionRef.GetSnapshotAsync();

            foreach (var document in snapshot.Documents) {
                if (!Enum.TryParse<TrainingKey>(document.Id, out var trainingKey)) {
                    Debug.LogWarning($">>>FirebaseTrainingSerializer: Invalid TrainingKey: {document.Id}");
                    continue;
                }
                var trainingFileSaveData = new TrainingConfigFileSaveData(document.ToDictionary());
                // The title is not stored in the document, so it is rebuilt from the document ID,
                // which is the base key.
                trainingFileSaveData.trainingTitle = new TrainingTitle(trainingKey);
                result.Add(trainingFileSaveData);
            }
        }
        catch (Exception e) {
            Debug.LogError($">>>FirebaseTrainingSerializer: There was a problem Loading Training Configuration at path {collectionPath}. Message: {e.Message}. StackTrace: {e.StackTrace}");
            return null;
        }
        return result;
    }

    // createOnly writes only a document that does not exist yet, so it cannot clobber server progress.
    public static async Task SaveTraining(TrainingConfigFileSaveData data, TrainingConfigType type, bool createOnly = false) {
        // Runs before the cache write, so a caller record without a tag takes the cached record's
        // tag and notice before it replaces that record.
        CarryRelevelFields(data, type);
        // The cache changes before the lock and the network write, so readers see the new values
        // at once. If the write later fails, the cache keeps these unmerged values.
        SaveTrainingDataLocal(data, type);
        Debug.Log($">>> Saving training configurations for: {data.trainingTitle.trainingKey} in {type} mode. Level: {data.level}...");
        // Only one transaction from this process runs at a time. The finally block releases the
        // lock even if the write throws.
        await _writeLock.WaitAsync();
        try {
            var written = await WriteMerged(data, type, createOnly);
            if (written != null) {
                ApplyWrittenToCache(data, written, type);
            }
        }
        finally {
            _writeLock.Release();
        }
    }

    // Read-modify-write in one transaction: the tag and highestUnlockedLevel can only move
    // forward here, whatever order concurrent device saves land in.
    private static async Task<TrainingConfigFileSaveData> WriteMerged(TrainingConfigFileSaveData data, TrainingConfigType type, bool createOnly) {
        var db = FirebaseFirestore.DefaultInstance;
        DocumentReference docRef = db.Collection(_collectionPaths[type]).Document(GetDocId(data));
        try {
            return await db.RunTransactionAsync(async transaction => {
                var snapshot = await transaction.GetSnapshotAsync(docRef);
                var merged = new TrainingConfigFileSaveData(data); // working copy - never leaks the caller's object
                if (snapshot.Exists) {
                    var server = new TrainingConfigFileSaveData(snapshot.ToDictionary());
                    server.trainingTitle = data.trainingTitle;
                    // With createOnly, the caller's values are dropped and the existing server
                    // record is returned, so the cache ends up mirroring what is stored.
                    if (createOnly) {
                        return server; // ...document already there: leave it alone
                    }
                    // A negative CompareTags result takes the server's cap and tag and clamps the
                    // level under that cap: a sent level of 12 against a server cap of 9 stores
                    // level 9 with cap 9. Equal tags keep the larger of the two caps. A positive
                    // result keeps the caller's level, cap and tag.
                    var cmp = RelevelClient.CompareTags(merged.progressionTag, server.progressionTag);
                    if (cmp < 0) {
                        merged.highestUnlockedLevel = server.highestUnlockedLevel;
                        merged.level = Math.Min(merged.level, server.highestUnlockedLevel);
                        merged.progressionTag = server.progressionTag; // the newer server tag keeps its cap
                    } else if (cmp == 0) {
                        merged.highestUnlockedLevel = Math.Max(merged.highestUnlockedLevel, server.highestUnlockedLevel);
                    }
                    // A null notice on the server also clears the caller's notice.
                    merged.relevelNotice = server.relevelNotice; // the server owns the notice
                }
                // This also applies to new documents, so the stored cap is never below the stored
                // level: level 7 with cap 5 is written with cap 7.
                merged.highestUnlockedLevel = Math.Max(merged.highestUnlockedLevel, merged.level);
                var dict = new Dictionary<string, object>();
                merged.Serialize(dict);
                // Set replaces the whole document. Because Serialize leaves out an empty tag and a
                // null notice, those fields are removed from the server document too.
                transaction.Set(docRef, dict);
                return merged;
            });
        }
        catch (Exception e) {
            Debug.LogError($"There was an error saving Training Property for training: {data.trainingTitle.trainingKey} in {type} mode. Error: {e.Message}");
            return null;
        }
    }

    // Callers that carry no tag mirror the cached record, or take the current tag when there is none.
    private static void CarryRelevelFields(TrainingConfigFileSaveData data, TrainingConfigType type) {
        if (!string.IsNullOrEmpty(data.progressionTag)) {
            return;
        }
        var cached = GetTrainingConfiguration(data.trainingTitle.trainingKey, type);
        // A cached record lends both its tag and its notice, even when its own tag is empty.
        if (cached != null) {
            data.progressionTag = cached.progressionTag;
            data.relevelNotice = cached.relevelNotice;
        } else if (RelevelClient.IsActive) {
            data.progressionTag = RelevelClient.CurrentTag;
        }
    }

    // Remaps a training's Standard doc in one transaction and mirrors the result in the cache.
    public static async Task<TrainingConfigFileSaveData> ApplyRelevel(TrainingKey key, Func<TrainingConfigFileSaveData, TrainingConfigFileSaveData> remap) {
        // Both the document and the returned record use the base key, so the cache entry for the
        // base key is the one replaced.
        var baseKey = EasingUtil.GetBaseTrainingKey(key);
        var db = FirebaseFirestore.DefaultInstance;
        var docRef = db.Collection(_collectionPaths[TrainingConfigType.Standard]).Document(baseKey.ToString());
        try {
            // Firestore may run this delegate again when the transaction is retried, so remap can
            // be invoked more than once for one call.
            var result = await db.RunTransactionAsync(async transaction => {
                var snapshot = await transaction.GetSnapshotAsync(docRef);
                if (!snapshot.Exists) {
                    return null;
                }
                var current = new TrainingConfigFileSaveData(snapshot.ToDictionary()) { trainingTitle = new TrainingTitle(baseKey) };
                var remapped = remap(current);
                // When remap returns null nothing is written, but the stored record is still
                // returned and cached.
                if (remapped == null) {
                    return current;
                }
                var dict = new Dictionary<string, object>();
                remapped.Serialize(dict);
                transaction.Set(docRef, dict);
                return remapped;
            });
            if (result != null) {
                SaveTrainingDataLocal(result, TrainingConfigType.Standard); // carried fields survive the cache
            }
            return result;
        }
        catch (Exception e) {
            Debug.LogError($">>>{nameof(FirebaseTrainingConfigs)}: relevel of {baseKey} failed. Error: {e.Message}");
            return null;
        }
    }

    public static async Task ClearRelevelNotice(TrainingKey key) {
        var baseKey = EasingUtil.GetBaseTrainingKey(key);
        // The cached notice is cleared first and stays cleared even when the server update below
        // fails.
        var cached = GetTrainingConfiguration(baseKey, TrainingConfigType.Standard);
        if (cached != null) {
            cached.relevelNotice = null;
        }
        try {
            // UpdateAsync fails on a missing document; that failure, like any other, is only
            // logged.
            await FirebaseFirestore.DefaultInstance.Collection(_collectionPaths[TrainingConfigType.Standard])
                .Document(baseKey.ToString()).UpdateAsync("relevelNotice", FieldValue.Delete);
        }
        catch (Exception e) {
            Debug.LogError($">>>{nameof(FirebaseTrainingConfigs)}: could not clear the relevel notice of {baseKey}. Error: {e.Message}");
        }
    }

    // The server's result replaces the cache unless a newer record took the sent one's place;
    // then only the server's cap is kept.
    private static void ApplyWrittenToCache(TrainingConfigFileSaveData sent, TrainingConfigFileSaveData written, TrainingConfigType type) {
        var cached = GetTrainingConfiguration(sent.trainingTitle.trainingKey, type);
        // Reference comparison: cached == sent means no other save has replaced this record in the
        // cache since SaveTraining stored it.
        if (cached == null || cached == sent) {
            SaveTrainingDataLocal(written, type);
        } else {
            // A newer cached record keeps its own fields and only raises its cap: a cached cap of
            // 6 and a written cap of 8 give 8.
            cached.highestUnlockedLevel = Math.Max(cached.highestUnlockedLevel, written.highestUnlockedLevel);
        }
    }
    
    // Firestore doc ID is the BASE training key, not the resolved difficulty key. Doc
    // fields (progressionTag, highestUnlockedLevel, level, relevelNotice) are per-training
    // state shared across difficulties.
    private static string GetDocId(TrainingConfigFileSaveData data) {
        return EasingUtil.GetBaseTrainingKey(data.trainingTitle.trainingKey).ToString();
    }

    /// <summary>
    /// Keep the local in check.
    /// </summary>
    private static void SaveTrainingDataLocal(TrainingConfigFileSaveData data, TrainingConfigType type)
    {
        // Removes the first record with the same key before adding, so the list holds one record
        // per key. The caller's object itself is stored, so later edits to it show in the cache.
        var configToRemove = GetTrainingConfiguration(data.trainingTitle.trainingKey, type);
        var configList = _configsByType[type];
        if (configToRemove != null) { configList.Remove(configToRemove); }
        configList.Add(data);
    }
    
    public static TrainingConfigFileSaveData GetTrainingConfiguration(TrainingKey key, TrainingConfigType type) {
        // This is a linear search by exact key. A key that differs from the cached base key finds
        // nothing and returns null.
        if (_configsByType.TryGetValue(type, out var list)) {
            return list.FirstOrDefault(config => config.trainingTitle.trainingKey == key);
        }

        Debug.LogWarning($">>> {nameof(FirebaseTrainingConfigs)}: No configuration list found for type {type}");
        return null;
    }
}
