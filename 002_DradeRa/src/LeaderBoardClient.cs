using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Calls the 'getLeaderboard' Cloud Function over HTTPS with the player id token and
/// deserializes the paged leaderboard it returns.
/// </summary>
public static class LeaderBoardClient
{
    public const string FUNCTION_NAME = "getLeaderboard";
    /// <summary>
    /// The server page cap; BuildQuery clamps any requested limit into 1..50.
    /// </summary>
    public const int MAX_PAGE_SIZE = 50;

    /// <summary>
    /// How long to wait for a response before the request fails.
    /// </summary>
    private const int TIMEOUT_SECONDS = 20;

    /// <summary>
    /// Fetches a page of the board for the given training and level at the current level
    /// version. Null championKey for all champions, a championKey for only that champion.
    /// </summary>
    public static async Task<LeaderBoardPage> GetAsync(
        TrainingKey trainingKey,
        int level,
        LeaderBoardPeriod period = LeaderBoardPeriod.All,
        string championKey = null,
        string cursor = null,
        int limit = MAX_PAGE_SIZE,
        bool aroundMe = false)
    {
        // Boards are keyed by collection version, so raising this constant moves every query to a
        // new, separate board.
        string levelingVersion = FirestoreTrainingsCollections.TRAININGS_COLLECTION_VERSION;
        string url = CloudFunctionsBackend.Url(BackendService.Results, FUNCTION_NAME) +
                     "?" + BuildQuery(trainingKey.ToString(), level, levelingVersion,
                                      period, championKey, cursor, limit, aroundMe);

        // The first attempt uses the cached token; a forced refresh is spent only after a 401.
        string idToken = await CloudFunctionsBackend.GetIdTokenAsync(BackendService.Results, false) ?? "";
        if (string.IsNullOrEmpty(idToken))
        {
            throw new LeaderBoardException(0, "missing_id_token", "Could not get a Firebase ID token (user signed out?).");
        }

        LeaderBoardPage page;
        try
        {
            // Only a 401 triggers the retry below; other failures propagate to the caller
            // unchanged.
            page = await SendAsync(url, idToken);
        }
        catch (LeaderBoardException e) when (e.IsUnauthorized)
        {
            // The cached ID token likely expired, so force a refresh and retry once.
            idToken = await CloudFunctionsBackend.GetIdTokenAsync(BackendService.Results, true) ?? "";
            if (string.IsNullOrEmpty(idToken))
            {
                // Rethrows the original 401 when no fresh token can be obtained.
                throw;
            }

            // Retried exactly once; a second failure, 401 included, reaches the caller.
            page = await SendAsync(url, idToken);
        }
        return page;
    }

    /// <summary>
    /// The authenticated player's own row on the given level's board (all champions,
    /// all-time), or null when the function could not be read or the player is unranked
    /// there.
    /// </summary>
    public static async Task<LeaderBoardEntry> GetMyEntryAsync(TrainingKey trainingKey, int level)
    {
        try
        {
            // A one-row page is enough, since the server returns the caller's own row in 'me'
            // regardless of limit.
            LeaderBoardPage page = await GetAsync(trainingKey, level, LeaderBoardPeriod.All, limit: 1);
            return page.me;
        }
        catch (Exception e)
        {
            // Every failure, including auth, network and parse errors, collapses to null, so
            // callers cannot tell a failure from an unranked player.
            Debug.LogWarning($">>>{nameof(LeaderBoardClient)}: Could not read the player's entry on {trainingKey} L{level}: {e.Message}");
            return null;
        }
    }

    public static string BuildQuery(string trainingKey, int level, string levelingVersion,
        LeaderBoardPeriod period, string championKey, string cursor, int limit, bool aroundMe = false)
    {
        // Enum names are sent lowercased, so LeaderBoardPeriod.All becomes "period=all"; the
        // server must accept that spelling.
        var parts = new List<string>
        {
            $"trainingKey={Uri.EscapeDataString(trainingKey)}",
            $"level={level}",
            $"levelingVersion={Uri.EscapeDataString(levelingVersion ?? "")}",
            $"period={period.ToString().ToLowerInvariant()}",
            $"limit={Mathf.Clamp(limit, 1, MAX_PAGE_SIZE)}"
        };
        if (!string.IsNullOrEmpty(championKey))
        {
            parts.Add($"champion={Uri.EscapeDataString(championKey)}");
        }
        if (!string.IsNullOrEmpty(cursor))
        {
            parts.Add($"cursor={Uri.EscapeDataString(cursor)}");
        }
        if (aroundMe)
        {
            parts.Add("around=me");
        }
        return string.Join("&", parts);
    }

    private static async Task<LeaderBoardPage> SendAsync(string url, string idToken)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", $"Bearer {idToken}");
            request.timeout = TIMEOUT_SECONDS;

            UnityWebRequestAsyncOperation operation = request.SendWebRequest();
            // Polls once per frame on Unity's synchronization context instead of blocking the main
            // thread.
            while (!operation.isDone)
            {
                await Task.Yield();
            }

            bool protocolError = request.result == UnityWebRequest.Result.ProtocolError;
            long statusCode = request.responseCode;
            string body = request.downloadHandler.text;

            if (request.result != UnityWebRequest.Result.Success)
            {
                // Only HTTP protocol errors carry the status code; connection failures use 0, so
                // IsUnauthorized cannot be true for them.
                throw new LeaderBoardException(protocolError ? statusCode : 0, TryParseErrorCode(body),
                    string.IsNullOrEmpty(body) ? request.error : body);
            }

            LeaderBoardPage page;
            try
            {
                page = JsonConvert.DeserializeObject<LeaderBoardPage>(body);
            }
            catch (Exception e)
            {
                throw new LeaderBoardException((long)statusCode, "invalid_response", e.Message + " | Raw: " + body);
            }

            // A 200 response whose JSON says ok=false, or whose body is "null", is still treated
            // as a failure.
            if (page == null || !page.ok)
            {
                throw new LeaderBoardException((long)statusCode, "invalid_response", body);
            }
            return page;
        }
    }

    private static string TryParseErrorCode(string body)
    {
        if (string.IsNullOrWhiteSpace(body))
        {
            return null;
        }
        try
        {
            // Extracts the machine-readable code from error bodies shaped like {"error":"..."};
            // any other body yields null.
            return JsonConvert.DeserializeObject<ErrorResponse>(body)?.error;
        }
        catch
        {
            return null;
        }
    }

    [Serializable]
    private class ErrorResponse
    {
        public string error;
    }
}

/// <summary>
/// An HTTP failure from 'getLeaderboard', carrying the server's machine-readable error code.
/// </summary>
public class LeaderBoardException : Exception
{
    /// <summary>
    /// The HTTP status code, or 0 for a network/parse error.
    /// </summary>
    public long StatusCode { get; }

    /// <summary>
    /// The function's error code, if any.
    /// </summary>
    public string ErrorCode { get; }

    /// <summary>
    /// Drives the single token-refresh retry in GetAsync.
    /// </summary>
    public bool IsUnauthorized => StatusCode == 401;

    public LeaderBoardException(long statusCode, string errorCode, string body)
        : base($"getLeaderboard HTTP {statusCode}{(string.IsNullOrEmpty(errorCode) ? "" : $" {errorCode}")}: {body}")
    {
        StatusCode = statusCode;
        ErrorCode = errorCode;
    }
}
