/*
 * Builds a test-run data set for the current training level and hands it to
 * TrainingConfig.PendingTestData, then saves the draft and reloads the training. Scalar entries
 * from ComputeUploadEntries are written first, excluding survival-only ones; nested bucket data
 * from _collectionData follows. Numeric non-constant values are evaluated at the current level,
 * and other values become floats when they parse or stay strings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UIElements;
using UnityEngine.UIElements.Experimental;

namespace DradeRa.Runtime
{
    public partial class TrainingDesignerConsole : MonoBehaviour
    {
        void ApplyTestRun()
        {
            if (_isLoading) { SetStatus("⏳  Loading — please wait…", P.Warning); return; }
            if (string.IsNullOrEmpty(_selectedTrainingKey))
            {
                SetStatus("✕  No training key selected", P.Danger);
                return;
            }

            var entries = ComputeUploadEntries();
            if (entries.Count == 0)
            {
                SetStatus("✕  Nothing to test — load data first", P.Warning);
                return;
            }

            // The one-based level becomes an index clamped to 0..9; a missing training record
            // counts as level 1, so index 0, and level 15 gives index 9.
            int currentLevel = Mathf.Clamp((TrainingConfig.GetCurrentTrainingData()?.level ?? 1) - 1, 0, 9);
            var trainingDict = new Dictionary<string, object>();

            // Training/Both-scope scalar and training-enemies keys → TrainingConfig.PendingTestData
            foreach (var entry in entries)
            {
                // Survival-only keys take no part in a training test run.
                if (entry.scope == KeyScope.SurvivalOnly) continue;
                object testValue;
                if (!entry.config.isConstant && entry.config.kind == ValueKind.Numeric)
                    testValue = entry.computed[currentLevel];
                else
                {
                    float f;
                    // Constants and non-numeric values are parsed with invariant culture, so "2.5"
                    // becomes 2.5f while "abc" stays a string.
                    testValue = float.TryParse(entry.config.constantValue, System.Globalization.NumberStyles.Float,
                                    System.Globalization.CultureInfo.InvariantCulture, out f)
                                    ? (object)f : (object)entry.config.constantValue;
                }
                // Training-only entries pass "Training" to WriteToBucketDict; entries for both
                // scopes pass null.
                if (entry.scope == KeyScope.TrainingOnly)
                    WriteToBucketDict(trainingDict, entry.firestoreKey, entry.firestoreBucket, testValue, "Training");
                else
                    WriteToBucketDict(trainingDict, entry.firestoreKey, entry.firestoreBucket, testValue, null);
            }

            // Enemies (and any other bucket data) → TrainingConfig.PendingTestData
            foreach (var bucketEntry in _collectionData)
            {
                var enemyDict = new Dictionary<string, object>();
                foreach (var enemy in bucketEntry.Value)
                {
                    // Enemies marked for deletion are left out of the test data.
                    if (IsPendingDelete(bucketEntry.Key, enemy.Key)) continue;
                    var fieldsDict = new Dictionary<string, object>();
                    foreach (var field in enemy.Value)
                    {
                        string configKey = $"{bucketEntry.Key}.{enemy.Key}.{field.Key}";
                        if (_fieldConfigs.TryGetValue(configKey, out var cfg)
                            && !cfg.isConstant && cfg.kind == ValueKind.Numeric)
                        {
                            // Elapsed time is at least 1, so with elapsed 1 the log term is
                            // Log10(10) = 1 and the value is initial + scaling × (1 −
                            // logConstant).
                            float elapsed = Mathf.Max(1f, _snapshotTimes[currentLevel]);
                            float val = cfg.initial + cfg.scaling * (Mathf.Log10(elapsed + 9f) - cfg.logConstant);
                            fieldsDict[field.Key] = val;
                        }
                        else
                        {
                            float f;
                            fieldsDict[field.Key] = float.TryParse(field.Value, System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out f) ? (object)f : (object)field.Value;
                        }
                    }
                    enemyDict[enemy.Key] = fieldsDict;
                }
                // This assignment replaces any top-level key of the same name written earlier by
                // the scalar loop.
                trainingDict[bucketEntry.Key] = enemyDict;
            }

            TrainingConfig.PendingTestData = trainingDict;
            SaveDraftNow();
            TrainingLoader.ReloadTraining();
        }
    }
}
