using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

/// <summary>
/// Best level the authenticated player cleared per training, read off the legacy
/// 'v3_Rankings' collection.
/// </summary>
public static class LegacyRankingHistory
{
    // Entries live at v3_Rankings/{training}/{task}/Levels/{level}/{player}
    private const string RANKING_COLLECTION = "v3_Rankings";
    private const string LEVELS_COLLECTION = "Levels";

    public const string USERNAME_OVERRIDE_PREF = "LegacyRankingHistory.UsernameOverride";

    /// <summary>
    /// Both caches are reset at the start of each load, so they reflect only the latest login's
    /// read.
    /// </summary>
    private static readonly Dictionary<TrainingKey, int> _clearedLevels = new();
    private static readonly List<TrainingKey> _read = new();

    /// <summary>
    /// Tries to get the highest level cleared for a given training.
    /// </summary>
    public static bool TryGetClearedLevel(TrainingKey trainingKey, out int clearedLevel)
    {
        // Cleared levels are stored under base training keys, so variants share their base's
        // value.
        return _clearedLevels.TryGetValue(EasingUtil.GetBaseTrainingKey(trainingKey), out clearedLevel);
    }

    /// <summary>
    /// Reads the legacy ranking entries of the authenticated player for every training that
    /// has no standard configuration yet, when the player has no training records at all.
    /// </summary>
    public static async Task LoadForUnmigratedTrainings()
    {
        _clearedLevels.Clear();
        _read.Clear();

        // Without the standard configs it cannot be known which trainings are unmigrated, so
        // nothing is read.
        if (!FirebaseTrainingConfigs.IsStandardLoaded)
        {
            return;
        }

        // A player who already has progression has its chain on disk
        if (FirebaseTrainingConfigs.GetConfigs(TrainingConfigType.Standard).Count > 0)
        {
            Debug.Log($">>>{nameof(LegacyRankingHistory)}: the player already has training records, old rankings not read.");
            return;
        }

        string username = RankingUsername();
        if (string.IsNullOrEmpty(username))
        {
            return;
        }

        List<TrainingTitle> titles = UnmigratedTrainings().ToList();
        (TrainingKey key, int? level, bool read)[] results = await Task.WhenAll(titles.Select(title => Load(title, username)));
        foreach ((TrainingKey key, int? level, bool read) in results)
        {
            // Read and level are separate: a training read with no entries is still migrated but
            // has no cleared level.
            if (read)
            {
                _read.Add(key);
            }
            if (level is int clearedLevel)
            {
                _clearedLevels[key] = clearedLevel;
            }
        }

        Debug.Log($">>>{nameof(LegacyRankingHistory)}: read {_read.Count}/{titles.Count} trainings, " +
                  $"entries on {_clearedLevels.Count}, cleared on {_clearedLevels.Count(pair => pair.Value > 0)}.");
    }

    /// <summary>
    /// Loads every training whose legacy entries were read.
    /// </summary>
    public static void MigrateReadTrainings()
    {
        // Only trainings whose legacy read succeeded are loaded; failed reads are left for the old
        // path.
        var trainingDB = new FirebaseTrainingSerializer();
        foreach (TrainingKey key in _read)
        {
            trainingDB.LoadTraining(key);
        }

        Debug.Log($">>>{nameof(LegacyRankingHistory)}: migrated {_read.Count} trainings at login.");
    }

    private static string RankingUsername()
    {
        return PlayerDB.userData?.username;
    }

    /// <summary>
    /// Base trainings with levels, ranked by descending score, that have no standard
    /// configuration yet.
    /// </summary>
    private static IEnumerable<TrainingTitle> UnmigratedTrainings()
    {
        return (TrainingDatabase.GetAllTrainings() ?? new List<TrainingDefinitionSO>())
            .Where(definition => definition != null && Enum.TryParse(definition.Key, out TrainingKey _))
            .Select(definition => EasingUtil.GetBaseTrainingKey((TrainingKey)Enum.Parse(typeof(TrainingKey), definition.Key)))
            .Distinct()
            .Where(key => FirebaseTrainingConfigs.GetTrainingConfiguration(key, TrainingConfigType.Standard) == null)
            .Select(key => new TrainingTitle(key))
            .Where(title => title.HasLevels && title.DescendingOrderByScoreInRanking);
    }

    /// <summary>
    /// Lowest stored score that counts a level as cleared.
    /// </summary>
    private const int FINISH_NON_NEGATIVE_SCORE_GRAPH = 80;

    /// <summary>
    /// One training's ten entries, reduced to its cleared level: the highest of the levels
    /// whose stored 'score' is 80 or more, zero when entries exist but none is cleared,
    /// null when there is no entry or the read failed.
    /// </summary>
    private static async Task<(TrainingKey key, int? level, bool read)> Load(TrainingTitle title, string username)
    {
        try
        {
            // Only levels 1 to 10 are checked; levels above 10 are never counted.
            int[] levels = Enumerable.Range(1, 10).ToArray();
            DocumentSnapshot[] entries = await Task.WhenAll(levels.Select(level =>
                Entry(title, level, username).GetSnapshotAsync(Source.Default)));
            // Absent documents still count as a successful read, distinguishing "no history" from
            // a failed read.
            if (!entries.Any(entry => entry.Exists))
            {
                return (title.trainingKey, null, true);
            }

            int cleared = 0;
            for (int i = 0; i < levels.Length; i++)
            {
                if (entries[i].Exists &&
                    FSConverter.ToInt("score", entries[i].ToDictionary(), 0, debugError: false) >= FINISH_NON_NEGATIVE_SCORE_GRAPH)
                {
                    // Takes the highest cleared level, not a contiguous run: clearing only levels
                    // 2 and 5 gives 5.
                    cleared = Math.Max(cleared, levels[i]);
                }
            }
            return (title.trainingKey, cleared, true);
        }
        catch (Exception e)
        {
            Debug.LogError($">>>{nameof(LegacyRankingHistory)}: could not read the old rankings of {title.trainingKey}, it falls back to the old chain. {e.Message}");
            return (title.trainingKey, null, false);
        }
    }

    private static DocumentReference Entry(TrainingTitle title, int level, string username)
    {
        // The path embeds the username as the document id, so a changed username finds no legacy
        // entries.
        return FirebaseFirestore.DefaultInstance
            .Collection($"{RANKING_COLLECTION}/{title.trainingKey}/{title.trainingTask}/{LEVELS_COLLECTION}/{level}")
            .Document(username);
    }
}
