using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Firestore;
using UnityEngine;

/// <summary>
/// Applies the relevel tables at login: every stored training whose
/// progression tag is behind the current tag is walked through the tables of
/// each later tag, and its highest level is lowered where a table says so.
/// </summary>
public static class RelevelClient
{
    public const string LEADERBOARD_CONFIG_COLLECTION = "v3_LeaderboardConfig";
    public const string LEADERBOARD_SEASONS_COLLECTION = "v3_LeaderboardSeasons";
    public const string TEST_SUFFIX = "_Test";
    public const string TAGS_DOCUMENT = "tags";
    public const string TAGS_FIELD = "tags";
    public const string BASE_FIELD = "base";
    public const string READS_TEST_PREF = "Relevel.PlayModeReadsTest";

    /// <summary>Known tags, oldest first.</summary>
    private static List<string> _tags = new List<string>();

    /// <summary>Relevel table per tag: base training key → old highest level → new highest level.</summary>
    private static readonly Dictionary<string, Dictionary<string, Dictionary<string, int>>> _maps
        = new Dictionary<string, Dictionary<string, Dictionary<string, int>>>();

    /// <summary>Whether the current tag is known and its tables are loaded, i.e. relevels can be applied.</summary>
    public static bool IsActive { get; private set; }

    public static string CurrentTag => "26.11.2";

    /// <summary>The oldest known tag, or null when none is known.</summary>
    public static string BaseTag => _tags.Count > 0 ? _tags[0] : null;

    public static bool ReadsTest => false;

    private static FirebaseFirestore Db => FirebaseFirestore.DefaultInstance;

    /// <summary>Order of two tags; 0 when inactive or either tag is unknown. An empty tag is the oldest.</summary>
    public static int CompareTags(string a, string b)
    {
        // An empty tag is known and has index -1, so unversioned progress sorts before every tag.
        if (!IsActive || !IsKnown(a) || !IsKnown(b)) return 0;
        return IndexOf(a).CompareTo(IndexOf(b));
    }

    public static async Task ApplyAtLogin()
    {
        // Reset first so a failed or partial load leaves Remap and RemapNew doing nothing.
        IsActive = false;
        if (!FirebaseTrainingConfigs.IsStandardLoaded) return;

        try
        {
            if (!await LoadTags()) return;
            await LoadMaps();
            IsActive = true;

            List<TrainingConfigFileSaveData> behind = FirebaseTrainingConfigs.GetConfigs(TrainingConfigType.Standard)
                .Where(config => CompareTags(config.progressionTag, CurrentTag) < 0)
                .ToList();
            if (behind.Count == 0) return;

            // Each training is written through ApplyRelevel with Remap; a null from Remap means no
            // change.
            TrainingConfigFileSaveData[] applied = await Task.WhenAll(behind.Select(config =>
                FirebaseTrainingConfigs.ApplyRelevel(config.trainingTitle.trainingKey,
                    new Func<TrainingConfigFileSaveData, TrainingConfigFileSaveData>(Remap))));
            // Only trainings that received a notice for the current tag count as moved.
            int moved = applied.Count(config =>
                config?.relevelNotice != null && config.relevelNotice.tag == CurrentTag);

            Debug.Log($">>>{nameof(RelevelClient)}: {behind.Count} trainings brought to {CurrentTag}, {moved} moved.");
        }
        catch (Exception e)
        {
            Debug.LogError(">>>RelevelClient: relevel at login failed, levels left as they are. " + e.Message);
        }
    }

    /// <summary>
    /// The stored progress brought to the current tag, or null when it is
    /// already there (or relevels are inactive).
    /// </summary>
    public static TrainingConfigFileSaveData Remap(TrainingConfigFileSaveData stored)
    {
        // Returns null also for progress from an unknown tag, since CompareTags then gives 0.
        if (!IsActive || CompareTags(stored.progressionTag, CurrentTag) >= 0) return null;

        string baseKey = EasingUtil.GetBaseTrainingKey(stored.trainingTitle.trainingKey).ToString();
        // Uses whichever of the unlocked level and current level is higher.
        int oldHighest = Math.Max(stored.highestUnlockedLevel, stored.level);
        int newHighest = oldHighest;

        // Applies every later tag's table in order; each table is looked up with the level the
        // previous one produced.
        for (int index = IndexOf(stored.progressionTag) + 1; index <= IndexOf(CurrentTag); index++)
        {
            if (_maps.TryGetValue(_tags[index], out Dictionary<string, Dictionary<string, int>> map)
                && map.TryGetValue(baseKey, out Dictionary<string, int> levels)
                && levels.TryGetValue(newHighest.ToString(), out int mapped))
            {
                // Tables can only lower the level, never below L1. Example: 9 mapped to 7, then 7
                // mapped to 5 gives 5.
                newHighest = Math.Max(1, Math.Min(newHighest, mapped));
            }
        }

        TrainingConfigFileSaveData result = new TrainingConfigFileSaveData(stored)
        {
            progressionTag = CurrentTag,
            highestUnlockedLevel = newHighest,
            level = Math.Min(stored.level, newHighest),
        };
        // An earlier notice's fromLevel is kept, so chained relevels still report the original
        // level.
        if (newHighest < oldHighest)
        {
            result.relevelNotice = new RelevelNotice
            {
                fromLevel = stored.relevelNotice?.fromLevel ?? oldHighest,
                toLevel = newHighest,
                tag = CurrentTag,
            };
        }
        return result;
    }

    /// <summary>Like <see cref="Remap"/>, but only when every needed table is loaded; otherwise the data as is.</summary>
    public static TrainingConfigFileSaveData RemapNew(TrainingConfigFileSaveData data)
    {
        // Without every table, this returns the data unchanged rather than remapping against
        // missing tables.
        if (!IsActive || !AllMapsLoaded(data.progressionTag)) return data;
        return Remap(data) ?? data;
    }

    private static async Task<bool> LoadTags()
    {
        DocumentSnapshot snapshot = await Db.Collection(LEADERBOARD_CONFIG_COLLECTION + (ReadsTest ? TEST_SUFFIX : ""))
            .Document(TAGS_DOCUMENT)
            .GetSnapshotAsync(Source.Default);

        // A missing document or field leaves no tags, which makes relevels inactive.
        _tags = snapshot.Exists
                && snapshot.ToDictionary(ServerTimestampBehavior.None).TryGetValue(TAGS_FIELD, out object value)
                && value is IEnumerable<object> tags
            ? tags.Select(tag => Convert.ToString(tag)).ToList()
            : new List<string>();

        return _tags.Contains(CurrentTag);
    }

    private static async Task LoadMaps()
    {
        // Tables already cached are not fetched again; only tags up to the current one are needed.
        List<string> needed = _tags.Take(IndexOf(CurrentTag) + 1)
            .Where(tag => !_maps.ContainsKey(tag))
            .ToList();

        DocumentSnapshot[] snapshots = await Task.WhenAll(needed.Select(tag =>
            TagDocument(tag).GetSnapshotAsync(Source.Default)));

        for (int i = 0; i < needed.Count; i++)
        {
            // A missing tag document loads as an empty table, so no level moves for that tag.
            _maps[needed[i]] = snapshots[i].Exists
                ? RelevelTagDocument.FromFirestore(needed[i], snapshots[i].ToDictionary(ServerTimestampBehavior.None)).relevel
                : new Dictionary<string, Dictionary<string, int>>();
        }
    }

    private static bool AllMapsLoaded(string fromTag)
    {
        for (int index = IndexOf(fromTag) + 1; index <= IndexOf(CurrentTag); index++)
        {
            if (!_maps.ContainsKey(_tags[index])) return false;
        }
        return true;
    }

    private static DocumentReference TagDocument(string tag)
    {
        string collection = ReadsTest
            ? FirestoreTrainingsCollections.LiveTestCollectionWithTag(tag)
            : FirestoreTrainingsCollections.LiveCollectionWithTag(tag);
        // The relevel table lives on the parent document of the tag's collection.
        return Db.Collection(collection).Parent;
    }

    private static bool IsKnown(string tag) => string.IsNullOrEmpty(tag) || _tags.Contains(tag);

    private static int IndexOf(string tag) => string.IsNullOrEmpty(tag) ? -1 : _tags.IndexOf(tag);
}
