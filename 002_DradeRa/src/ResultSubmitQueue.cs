using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Results that could not be sent to 'submitResult', kept per player in PlayerPrefs and sent
/// again, oldest first, before the next submission.
/// </summary>
public static class ResultSubmitQueue
{
    private const string PREFS_KEY_PREFIX = "ResultSubmitQueue.";

    [Serializable]
    private class Entry
    {
        public string resultId;
        public string trainingKey;
        public long timestamp;
        public string bodyJson;
        /// <summary>Why the last attempt did not go through.</summary>
        public string reason;
    }

    private static List<Entry> _entries;
    private static string _loadedFor;
    private static Task<bool> _flush;

    private static string PrefsKey => PREFS_KEY_PREFIX + PlayerDB.PLAYER_KEY;

    private static List<Entry> Entries
    {
        get
        {
            // Each player has a queue of their own; it is read when first needed after sign-in.
            if (_entries == null || _loadedFor != PlayerDB.PLAYER_KEY)
            {
                _loadedFor = PlayerDB.PLAYER_KEY;
                _entries = JsonConvert.DeserializeObject<List<Entry>>(PlayerPrefs.GetString(PrefsKey, "")) ?? new List<Entry>();
            }
            return _entries;
        }
    }

    public static void Enqueue(string resultId, string trainingKey, long timestamp, string bodyJson, string reason)
    {
        Entry queued = Entries.Find(entry => entry.resultId == resultId);
        if (queued != null)
        {
            queued.reason = reason;
        }
        else
        {
            Entries.Add(new Entry { resultId = resultId, trainingKey = trainingKey, timestamp = timestamp, bodyJson = bodyJson, reason = reason });
        }
        Save();
        Debug.Log($">>>ResultSubmitQueue: {trainingKey} ({resultId}) queued ({reason}); {Entries.Count} waiting.");
    }

    /// <summary>
    /// Sends the waiting results in order. True when none is left waiting; a failure stops the
    /// flush so later results stay behind the one that failed. A call during a flush joins it.
    /// </summary>
    public static Task<bool> FlushAsync()
    {
        if (_flush == null || _flush.IsCompleted)
            _flush = Flush();
        return _flush;
    }

    /// <summary>Forgets the signed-out player's queue in memory; what is stored stays for their next sign-in.</summary>
    public static void Reset()
    {
        _entries = null;
        _loadedFor = null;
        _flush = null;
    }

    private static async Task<bool> Flush()
    {
        if (Entries.Count == 0)
            return true;
        if (!ResultSubmitClient.IsNetworkReachable)
            return false;

        List<Entry> entries = Entries;
        while (entries.Count > 0)
        {
            Entry entry = entries[0];
            try
            {
                ResultSubmitResponse response = await ResultSubmitClient.SubmitAsync(entry.bodyJson);
                Debug.Log($">>>ResultSubmitQueue: sent queued {entry.trainingKey} ({entry.resultId}){(response.duplicate ? " (duplicate)" : "")}.");
            }
            catch (ResultSubmitException e) when (e.IsInvalidPayload)
            {
                Debug.LogError($">>>ResultSubmitQueue: {entry.trainingKey} ({entry.resultId}) rejected as malformed, dropped: {e.Body}");
            }
            catch (Exception e)
            {
                entry.reason = e.Message;
                Save(entries);
                Debug.LogWarning($">>>ResultSubmitQueue: {entry.trainingKey} ({entry.resultId}) still not sent: {e.Message}");
                return false;
            }

            // A sign-out while sending leaves the next player's queue alone.
            if (!ReferenceEquals(entries, _entries))
                return false;
            entries.RemoveAt(0);
            Save(entries);
        }
        return true;
    }

    private static void Save() => Save(Entries);

    private static void Save(List<Entry> entries)
    {
        if (!ReferenceEquals(entries, _entries))
            return;
        PlayerPrefs.SetString(PrefsKey, JsonConvert.SerializeObject(entries));
        PlayerPrefs.Save();
    }
}
