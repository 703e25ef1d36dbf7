/*
 * Serves Standard training configs from the FirebaseTrainingConfigs cache through
 * ITrainingSerializer. Loading resolves the base key and returns the cached record with its cap
 * lifted to at least its level. Without one, it builds a record from the offline file, the Routine
 * record and legacy ranking history, and persists it with createOnly once the Standard collection
 * has loaded. RaiseToEvaluation lifts cached Standard records to the levels earned in evaluations.
 * Saves are started without being awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FirebaseTrainingSerializer : ITrainingSerializer
{
    public void SaveTraining(TrainingConfigFileSaveData trainingFileData)
    {
        // The task is not awaited, so this returns once the cache is updated and before the server
        // write finishes.
        FirebaseTrainingConfigs.SaveTraining(trainingFileData, TrainingConfigType.Standard);
    }
    
    public TrainingConfigFileSaveData LoadTraining(TrainingKey trainingKey)
    {
        trainingKey = EasingUtil.GetBaseTrainingKey(trainingKey);
        var config = FirebaseTrainingConfigs.GetTrainingConfiguration(trainingKey, TrainingConfigType.Standard);

        if (config != null) {
            // Edits the cached object in place, so every reader of the cache sees the raised cap.
            config.highestUnlockedLevel = Math.Max(config.highestUnlockedLevel, config.level);
            return config;
        }
        
        // No Standard doc: migrate any legacy data, else return null so the caller
        // falls back to the per-key starting level.
        var migrated = MigrateLegacy(trainingKey);
        // If the Standard collection did not load, the migrated record is returned but not
        // written.
        if (migrated != null && FirebaseTrainingConfigs.IsStandardLoaded) {
            // Persist the migration. createOnly keeps existing server data intact.
            FirebaseTrainingConfigs.SaveTraining(migrated, TrainingConfigType.Standard, createOnly: true);
        }
        return migrated;
    }

    // Fallback for players whose Standard Firebase doc doesn't exist yet. Seeds level and
    // highestUnlockedLevel from the legacy cleared level, or else from the Routine record
    // and the offline file, whichever is furthest ahead.
    private static TrainingConfigFileSaveData MigrateLegacy(TrainingKey trainingKey) {
        var localRecord = new LocalFileTrainingSerializer().LoadTraining(trainingKey);
        var routineRecord = FirebaseTrainingConfigs.GetTrainingConfiguration(trainingKey, TrainingConfigType.Routine);
        // A Routine level of 0 or below counts as no cap.
        var routineCap = routineRecord != null && routineRecord.level > 0 ? routineRecord.level : 0;
        var hasEvaluationMax = LegacyRankingHistory.TryGetClearedLevel(trainingKey, out var evaluationMax);
        
        if (localRecord == null && routineRecord == null && !hasEvaluationMax) {
            return null;
        }

        // The offline record is preferred over the Routine one as the copy source; with neither,
        // an empty record with level 1 is the base.
        var migrated = localRecord != null || routineRecord != null
            ? new TrainingConfigFileSaveData(localRecord ?? routineRecord)
            : EmptyRecord();
        migrated.trainingTitle = new TrainingTitle(trainingKey);

        // Legacy history overrides both: a cleared level of 5 gives level 5 and cap 5, and a
        // cleared level of 0 falls back to the starting level.
        if (hasEvaluationMax) {
            // Both caps are the last cleared level.
            migrated.highestUnlockedLevel = evaluationMax > 0 ? evaluationMax : TrainingConfigData.GetStartingLevel(trainingKey);
            migrated.level = migrated.highestUnlockedLevel;
            return RelevelClient.RemapNew(migrated);
        }

        // Offline level 4 with offline cap 6 and Routine level 8 gives level 4 and cap 8; without
        // an offline record, the Routine level 8 becomes both.
        migrated.level = localRecord != null ? localRecord.level : routineCap > 0 ? routineCap : TrainingConfigData.GetStartingLevel(trainingKey);
        migrated.highestUnlockedLevel = Math.Max(Math.Max(migrated.level, routineCap), localRecord != null ? localRecord.highestUnlockedLevel : 0);
        return RelevelClient.RemapNew(migrated);
    }

    // Raises Standard levels to the levels the player's evaluation results already reached.
    public static void RaiseToEvaluation()
    {
        var performance = PlayerDB.userData?.performance;
        if (performance == null || !performance.HasBeenEvaluatedBefore()) {
            return;
        }
        // The copy is needed because each SaveTraining call swaps an entry in the cached list
        // before its first await.
        foreach (var standard in FirebaseTrainingConfigs.GetConfigs(TrainingConfigType.Standard).ToList()) {
            var key = standard.trainingTitle.trainingKey;
            if (!standard.trainingTitle.HasLevels || EasingUtil.IsSurvival(key)) {
                continue;
            }
            var evaluationLevel = performance.GetTrainingLevelBasedOnPerformance(key);
            // Only raises: a record whose cap already reaches the evaluation level is left alone,
            // and a raised record also moves its level to that evaluation level.
            if (evaluationLevel > standard.highestUnlockedLevel) {
                var raised = new TrainingConfigFileSaveData(standard);
                raised.highestUnlockedLevel = evaluationLevel;
                raised.level = evaluationLevel;
                Debug.Log($">>>{nameof(FirebaseTrainingSerializer)}: evaluation raises {key} from highest {standard.highestUnlockedLevel} to {evaluationLevel}.");
                FirebaseTrainingConfigs.SaveTraining(raised, TrainingConfigType.Standard);
            }
        }
    }

    /// <summary>
    /// The caller sets the title afterwards; the empty string and the empty args keep every
    /// serialized field present.
    /// </summary>
    private static TrainingConfigFileSaveData EmptyRecord() {
        return new TrainingConfigFileSaveData(new Dictionary<string, object> {
            { "level", 1 },
            { "highestUnlockedLevel", 1 },
            { "playerChampionKey", "" },
            { "args", new Dictionary<string, object>() }
        });
    }
}
