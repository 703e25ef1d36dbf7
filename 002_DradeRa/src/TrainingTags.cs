/*
 * Manages training version tags stored in Firestore: it validates and orders tag names, lists the
 * server's tags and the comments on them, points the running game at a tag, and creates a new tag
 * by copying a source tag. Create runs NextTag to find this month's next patch, then
 * TrainingsWithLevelDocuments and PlanCopy to read everything into an in-memory write list. Commit
 * then writes that list in batches, and the tag document is written last. Creation is gated by
 * CAN_CREATE before any Firestore read.
 */
using Firebase.Auth;
using Firebase.Firestore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>Training versions are year.month.patch tags: 26.5.0, 26.5.1, 26.5.2...</summary>
public static class TrainingTags
{
    /// <summary>
    /// Field names of a tag's document in TrainingsUG_Dev, written by Create and read by
    /// FetchComments.
    /// </summary>
    public const string FROM_DEV_TAG_FIELD = "fromDevTag";
    public const string CREATED_AT_FIELD = "createdAt";
    public const string CREATED_BY_FIELD = "createdBy";
    public const string COMMENT_FIELD = "comment";

    /// <summary>
    /// Firestore accepts at most 500 writes in one batch, so Commit splits the plan into chunks of
    /// this size.
    /// </summary>
    private const int BATCH_LIMIT = 500;
    /// <summary>
    /// Anchored: a two-digit year, a month of one or two digits and a patch of up to three digits,
    /// so month and patch each fit below 1000 in Ordinal.
    /// </summary>
    private static readonly Regex TAG_FORMAT = new Regex(@"^(\d{2})\.(\d{1,2})\.(\d{1,3})$");

    /// <summary>While false, tags are never created.</summary>
    public const bool CAN_CREATE = false;

    /// <summary>
    /// A property, so every use reads the default instance.
    /// </summary>
    private static FirebaseFirestore Db => FirebaseFirestore.DefaultInstance;

    /// <summary>Tag the running game reads its trainings from.</summary>
    public static string CurrentTag => FirestoreTrainingsCollections.RuntimeCollectionVersion;

    /// <summary>
    /// JsonUtility needs a serializable class matching the response shape {"tags": [...]}.
    /// </summary>
    [Serializable] private class TagsResponse { public string[] tags; }

    /// <summary>
    /// Tries the Firebase account email, then the stored player email, then the username, and falls
    /// back to "machine:" plus the OS user name.
    /// </summary>
    public static string Signature()
    {
        string email = FirebaseAuth.DefaultInstance?.CurrentUser?.Email;
        if (!string.IsNullOrEmpty(email)) return email;
        if (!string.IsNullOrEmpty(PlayerDB.userData?.email)) return PlayerDB.userData.email;
        if (!string.IsNullOrEmpty(PlayerDB.userData?.username)) return PlayerDB.userData.username;
        return "machine:" + System.Environment.UserName;
    }

    /// <summary>
    /// The null check comes first because Regex.IsMatch throws on null.
    /// </summary>
    public static bool IsValidTag(string tag) => !string.IsNullOrEmpty(tag) && TAG_FORMAT.IsMatch(tag);

    /// <summary>
    /// For example, "26.10.2" gives 26 * 1000000 + 10 * 1000 + 2 = 26010002. Null or malformed
    /// input throws.
    /// </summary>
    public static long Ordinal(string tag)
    {
        Match match = TAG_FORMAT.Match(tag ?? "");
        if (!match.Success) throw new ArgumentException($"\"{tag}\" is not a year.month.patch tag (e.g. 26.10.2).");
        // year * 1,000,000 + month * 1,000 + patch: numeric order = chronological
        return long.Parse(match.Groups[1].Value) * 1000000L + long.Parse(match.Groups[2].Value) * 1000L + long.Parse(match.Groups[3].Value);
    }

    /// <summary>
    /// Year and month are zero-padded and the patch is not: March 2026 with patch 0 gives
    /// "26.03.0", which still matches TAG_FORMAT.
    /// </summary>
    public static string TagName(DateTime date, int patch) => $"{date:yy}.{date:MM}.{patch}";

    /// <summary>Tags listed by the server.</summary>
    public static async Task<string[]> FetchDevTags()
    {
        using UnityWebRequest request = UnityWebRequest.Get(CloudFunctionsBackend.ProductionUrl("getLevellingTags"));
        // Yields in a loop until the request is done rather than awaiting the Unity operation.
        UnityWebRequestAsyncOperation operation = request.SendWebRequest();
        while (!operation.isDone) await Task.Yield();
        if (request.result != UnityWebRequest.Result.Success)
            throw new Exception("getLevellingTags failed: " + request.error);
        // An unparsable body or a missing tags array yields an empty array.
        return JsonUtility.FromJson<TagsResponse>(request.downloadHandler.text)?.tags ?? Array.Empty<string>();
    }

    /// <summary>Newest first. Version-format tags (<see cref="IsValidTag"/>) outrank legacy version names in order, which
    /// could otherwise read as hundreds of releases ahead of them.</summary>
    public static string[] LatestFirst(IEnumerable<string> tags)
    {
        // Ranked by kind (valid tag 2, legacy 1, other 0), then ordinal, then legacy Version, with
        // ordinal string order as the final tiebreak. For example, {"draft", "v1373.1.1",
        // "26.5.2", "26.10.0"} sorts to 26.10.0, 26.5.2, v1373.1.1, draft.
        return tags
            .OrderByDescending(tag => IsValidTag(tag) ? 2 : TryLegacyVersion(tag, out _) ? 1 : 0)
            .ThenByDescending(tag => IsValidTag(tag) ? Ordinal(tag) : 0L)
            .ThenByDescending(tag => TryLegacyVersion(tag, out Version version) ? version : new Version())
            .ThenByDescending(tag => tag, StringComparer.Ordinal)
            .ToArray();
    }

    /// <summary>Legacy release names: "v" + version, e.g. "v1373.1.1".</summary>
    private static bool TryLegacyVersion(string tag, out Version version)
    {
        version = null;
        // Not anchored at the end, so text after the version numbers is ignored, and the two to
        // four parts match what Version.TryParse accepts.
        Match match = Regex.Match(tag ?? "", @"^v(\d+(\.\d+){1,3})");
        return match.Success && Version.TryParse(match.Groups[1].Value, out version);
    }

    public static async Task<Dictionary<string, string>> FetchComments()
    {
        // Comments are keyed by document id, which is the tag; blank comments are skipped.
        QuerySnapshot snapshot = await Db.Collection("TrainingsUG_Dev").GetSnapshotAsync(Source.Default);
        Dictionary<string, string> comments = new Dictionary<string, string>();
        foreach (DocumentSnapshot doc in snapshot.Documents)
            if (doc.TryGetValue(COMMENT_FIELD, out string comment) && !string.IsNullOrWhiteSpace(comment))
                comments[doc.Id] = comment;
        return comments;
    }

    public static Task UpdateComment(string tag, string comment)
    {
        // Throws synchronously, so the caller sees the exception at the call rather than when
        // awaiting.
        throw new InvalidOperationException("Training tag comments can only be edited in dev builds.");
    }

    /// <summary>Points the running game at <paramref name="tag"/>'s trainings, persistently.</summary>
    public static void SwitchTo(string tag)
    {
        FirestoreTrainingsCollections.RuntimeCollectionVersion = tag;
        // Persisting the tag keeps the choice across restarts; Save writes it out at once.
        PlayerPrefs.SetString("TrainingDesignerConsole_VersionTag", tag);
        PlayerPrefs.Save();
    }

    public static async Task<string> NextTag(DateTime date)
    {
        // All three roots are read in parallel, so a patch already used as a tag in any of them is
        // not handed out again.
        QuerySnapshot[] snapshots = await Task.WhenAll(
            new[] { "TrainingsUG_Dev", "TrainingsUG_Live", "TrainingsUG_Live_Test" }
                .Select(root => Db.Collection(root).GetSnapshotAsync(Source.Default)));
        // For October 2026 this is 26010000; dividing by 1000 keeps 26010, which every tag of that
        // month shares, and ordinal % 1000 is its patch.
        long monthOrdinal = Ordinal(TagName(date, 0));
        // With no tag yet this month, DefaultIfEmpty gives 0 and the first tag is patch 1; with
        // 26.10.0 and 26.10.3 present, the result is "26.10.4".
        int latestPatch = snapshots
            .SelectMany((QuerySnapshot snapshot) => snapshot.Documents)
            .Select((DocumentSnapshot document) => document.Id)
            .Where(IsValidTag)
            .Select(Ordinal)
            .Where(ordinal => ordinal / 1000 == monthOrdinal / 1000)
            .Select(ordinal => (int)(ordinal % 1000))
            .DefaultIfEmpty(0)
            .Max();
        return TagName(date, latestPatch + 1);
    }

    /// <summary>Creates the next patch tag of today's month from <paramref name="sourceTag"/>, copying its
    /// trainings and training statuses into it.</summary>
    public static async Task<string> Create(string sourceTag, string comment = null)
    {
        if (!CAN_CREATE)
            throw new InvalidOperationException("Training tags can only be created in dev builds.");
        // Local time decides which month the new tag belongs to.
        string created = await NextTag(DateTime.Now);
        DocumentReference createdDoc = Db.Collection("TrainingsUG_Dev").Document(created);
        Task<DocumentSnapshot> createdSnapshot = createdDoc.GetSnapshotAsync(Source.Default);
        Task<QuerySnapshot> createdStatus = Db.Collection(FirestoreTrainingsCollections.DevelopmentCollectionWithTag(created))
            .Limit(1).GetSnapshotAsync(Source.Default);
        await Task.WhenAll(createdSnapshot, createdStatus);
        // Refuses to create the tag when either its document or its trainings collection already
        // holds data, so nothing existing is overwritten.
        if (createdSnapshot.Result.Exists || createdStatus.Result.Count > 0)
            throw new Exception($"{createdDoc.Path} already has data.");

        string source = FirestoreTrainingsCollections.DevelopmentCollectionWithTag(sourceTag);
        string sourceStatus = FirestoreTrainingsCollections.TrainingStatusDevCollectionWithTag(sourceTag);
        string target = FirestoreTrainingsCollections.DevelopmentCollectionWithTag(created);
        string targetStatus = FirestoreTrainingsCollections.TrainingStatusDevCollectionWithTag(created);

        // Passed to PlanCopy so it can check that every training with levels also has a root
        // document.
        List<string> expectedKeys = await TrainingsWithLevelDocuments(source);
        CopyPlan plan = await PlanCopy(source, sourceStatus, target, targetStatus, expectedKeys);
        // An empty source is rejected before any write.
        if (plan.trainingCount == 0)
            throw new Exception($"{sourceTag} has no trainings to copy.");

        // The tag document is written only after every batch has committed; a failing batch throws
        // before it exists.
        await Commit(plan);
        await createdDoc.SetAsync(new Dictionary<string, object>
        {
            { "tag", created },
            { "ordinal", Ordinal(created) },
            { FROM_DEV_TAG_FIELD, sourceTag },
            { CREATED_AT_FIELD, Timestamp.GetCurrentTimestamp() },
            { CREATED_BY_FIELD, Signature() },
            { COMMENT_FIELD, comment?.Trim() ?? "" }
        });

        Debug.Log($">>> TrainingTags: created {created} from {sourceTag} ({plan.trainingCount} trainings, {plan.writes.Count} writes).");
        return created;
    }

    public static async Task<List<string>> TrainingsWithLevelDocuments(string trainingsCollection)
    {
        // Every TrainingKey except _MAX is checked with a one-document query per key, all in
        // parallel.
        List<string> keys = Enum.GetValues(typeof(TrainingKey)).Cast<TrainingKey>()
            .Where(key => key != TrainingKey._MAX).Select(key => key.ToString()).ToList();
        QuerySnapshot[] snapshots = await Task.WhenAll(keys.Select(key =>
            Db.Collection($"{trainingsCollection}/{key}/Training").Limit(1).GetSnapshotAsync(Source.Default)));
        // Task.WhenAll keeps input order, so snapshots[index] belongs to keys[index].
        return keys.Where((_, index) => snapshots[index].Count > 0).ToList();
    }

    /// <summary>
    /// Writes are listed in order: each training root followed by its levels, then all status
    /// documents.
    /// </summary>
    public class CopyPlan
    {
        public int trainingCount;
        public int statusCount;
        public readonly List<(DocumentReference doc, Dictionary<string, object> data)> writes = new List<(DocumentReference, Dictionary<string, object>)>();
    }

    public static async Task<CopyPlan> PlanCopy(string sourceTrainings, string sourceStatus, string targetTrainings, string targetStatus,
        IEnumerable<string> expectedKeys)
    {
        QuerySnapshot trainingSnapshot = await Db.Collection(sourceTrainings).GetSnapshotAsync(Source.Default);
        List<DocumentSnapshot> trainings = trainingSnapshot.Documents.ToList();

        // Trainings that have levels but no root document in the source would not be copied.
        List<string> missingRoots = expectedKeys.Except(trainings.Select(training => training.Id)).ToList();
        if (missingRoots.Count > 0)
            throw new Exception($"No root document in {sourceTrainings} for {string.Join(", ", missingRoots)}: those trainings would not be copied.");

        // Levels are a subcollection and are not part of a snapshot's data, so they are read
        // separately; levels[i] belongs to trainings[i].
        QuerySnapshot[] levels = await Task.WhenAll(trainings.Select(training => training.Reference.Collection("Training").GetSnapshotAsync(Source.Default)));
        QuerySnapshot statusSnapshot = await Db.Collection(sourceStatus).GetSnapshotAsync(Source.Default);

        CopyPlan plan = new CopyPlan { trainingCount = trainings.Count, statusCount = statusSnapshot.Count };
        CollectionReference targetCollection = Db.Collection(targetTrainings);
        for (int i = 0; i < trainings.Count; i++)
        {
            DocumentReference doc = targetCollection.Document(trainings[i].Id);
            // Each target document keeps its source id, so keys and level ids carry over
            // unchanged.
            plan.writes.Add((doc, trainings[i].ToDictionary()));
            foreach (DocumentSnapshot level in levels[i].Documents)
                plan.writes.Add((doc.Collection("Training").Document(level.Id), level.ToDictionary()));
        }

        CollectionReference statusTarget = Db.Collection(targetStatus);
        foreach (DocumentSnapshot status in statusSnapshot.Documents)
            plan.writes.Add((statusTarget.Document(status.Id), status.ToDictionary()));

        return plan;
    }

    public static async Task Commit(CopyPlan plan)
    {
        // For example, 1234 writes become batches at offsets 0, 500 and 1000 of 500, 500 and 234
        // writes. Each batch commits atomically, but the batches are awaited one after another, so
        // the copy as a whole is not atomic.
        for (int offset = 0; offset < plan.writes.Count; offset += BATCH_LIMIT)
        {
            WriteBatch batch = Db.StartBatch();
            foreach ((DocumentReference doc, Dictionary<string, object> data) in plan.writes.Skip(offset).Take(BATCH_LIMIT))
                batch.Set(doc, data);
            await batch.CommitAsync();
        }
    }
}
