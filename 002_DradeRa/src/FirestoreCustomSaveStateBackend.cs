/*
 * Mirrors one Firestore collection in an id-keyed dictionary: the first read fetches every
 * document once, after which GetAll and Get answer from memory, while Save and Delete change the
 * dictionary first and then write the single document. The collection is obtained through a
 * delegate on each fetch and write, so Personal resolves the player key at that moment, yet the
 * dictionary filled by the first successful load is kept for the instance's life.
 */
using Firebase.Firestore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Firestore-backed backend over a single collection. One collection-level get satisfies every
/// getAll; results are cached in-memory for the session. Factory builders expose the two collections:
/// - <see cref="Personal"/>  — <c>v3_Users/{playerKey}/CustomSaveStates</c>
/// - <see cref="Community"/> — <c>v3_CustomCommunitySaves</c>
/// Failures are logged and swallowed.
/// </summary>
public class FirestoreCustomSaveStateBackend : ICustomSaveStateBackend
{
    private readonly Func<CollectionReference> _collection;
    private readonly Dictionary<string, CustomSaveState> _cache = new Dictionary<string, CustomSaveState>();
    /// <summary>
    /// Set only after a fetch succeeds; a failed fetch leaves it false so the next call tries
    /// again.
    /// </summary>
    private bool _loaded;

    public FirestoreCustomSaveStateBackend(Func<CollectionReference> collection)
    {
        _collection = collection;
    }

    /// <summary>The current user's private saves: <c>v3_Users/{playerKey}/CustomSaveStates</c>.</summary>
    public static FirestoreCustomSaveStateBackend Personal()
    {
        return new FirestoreCustomSaveStateBackend(() =>
            FirebaseFirestore.DefaultInstance.Collection(FirestoreCollections.USERS_COLLECTION)
                .Document(PlayerDB.PLAYER_KEY)
                .Collection(FirestoreCollections.USERS_CUSTOM_SAVE_STATES_COLLECTION));
    }

    /// <summary>The shared community feed: <c>v3_CustomCommunitySaves</c>.</summary>
    public static FirestoreCustomSaveStateBackend Community()
    {
        return new FirestoreCustomSaveStateBackend(() =>
            FirebaseFirestore.DefaultInstance.Collection(FirestoreCollections.CUSTOM_SAVE_STATES_COMMUNITY_COLLECTION));
    }

    /// <summary>Pulls the whole collection into the session cache (idempotent after the first call).</summary>
    public Task Preload()
    {
        return EnsureLoaded();
    }

    private async Task EnsureLoaded()
    {
        if (_loaded)
            return;

        try
        {
            QuerySnapshot snapshot = await _collection().GetSnapshotAsync();
            // Cleared only once the fetch has returned, so a failed fetch keeps whatever Save had
            // already cached.
            _cache.Clear();
            foreach (DocumentSnapshot doc in snapshot.Documents)
            {
                CustomSaveState state = Deserialize(doc);
                if (state != null)
                    _cache[state.id] = state;
            }
            _loaded = true;
        }
        catch (Exception e)
        {
            LogError(e);
        }
    }

    public async Task<List<CustomSaveState>> GetAll(string trainingKey)
    {
        await EnsureLoaded();
        // A null or empty key returns every state; otherwise only that training's, oldest
        // createdAt first.
        return _cache.Values
            .Where(s => string.IsNullOrEmpty(trainingKey) || s.trainingKey == trainingKey)
            .OrderBy(s => s.createdAt)
            .ToList();
    }

    public async Task<CustomSaveState> Get(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;
        await EnsureLoaded();
        return _cache.TryGetValue(id, out CustomSaveState state) ? state : null;
    }

    public async Task Save(CustomSaveState state)
    {
        if (state == null || string.IsNullOrEmpty(state.id))
            return;

        // The cache is updated before the write, so the state is readable in this session even
        // when SetAsync fails and only the error is logged.
        _cache[state.id] = state;
        try
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            state.Serialize(data);
            // SetAsync without merge options replaces the whole document named by the id with the
            // serialized fields.
            await _collection().Document(state.id).SetAsync(data);
        }
        catch (Exception e)
        {
            LogError(e);
        }
    }

    public async Task Delete(string id)
    {
        if (string.IsNullOrEmpty(id))
            return;

        _cache.Remove(id);
        try
        {
            await _collection().Document(id).DeleteAsync();
        }
        catch (Exception e)
        {
            LogError(e);
        }
    }

    /// <summary>
    /// CallerMemberName fills in the calling method, e.g. a failed write logs
    /// "&gt;&gt;&gt;FirestoreCustomSaveStateBackend.Save: " plus the message.
    /// </summary>
    private static void LogError(Exception e, [CallerMemberName] string operation = "")
    {
        Debug.LogError(">>>FirestoreCustomSaveStateBackend." + operation + ": " + e.Message);
    }

    private static CustomSaveState Deserialize(DocumentSnapshot doc)
    {
        CustomSaveState state = new CustomSaveState();
        state.Deserialize(doc.ToDictionary(ServerTimestampBehavior.None));
        // The id comes from the stored field, not the document name; documents without it are
        // dropped by EnsureLoaded.
        return string.IsNullOrEmpty(state.id) ? null : state;
    }
}
