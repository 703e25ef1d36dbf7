using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Calls the 'submitResult' Cloud Function over HTTPS with the player id token, sending one
/// finished training result and reading back its ranking, streak and totals.
/// </summary>
public static class ResultSubmitClient
{
    public const string FUNCTION_NAME = "submitResult";

    private const int TIMEOUT_SECONDS = 20;

    /// <summary>Fields the function needs to file a result; a result without one is not sent.</summary>
    private static readonly string[] REQUIRED_FIELDS =
        { "trainingResultID", "trainingKey", "level", "score", "timestamp", "levelingVersion" };

    public static bool IsNetworkReachable => Application.internetReachability != NetworkReachability.NotReachable;

    /// <summary>
    /// A copy of a serialized result to send, so later changes to the result's fields don't
    /// reach the payload. Throws when a field the function needs is missing.
    /// </summary>
    public static Dictionary<string, object> ForSubmit(Dictionary<string, object> fs)
    {
        if (fs == null)
            throw new ArgumentNullException(nameof(fs));

        foreach (string field in REQUIRED_FIELDS)
        {
            if (!fs.TryGetValue(field, out object value) || value == null)
                throw new ArgumentException($"The result has no '{field}'.", nameof(fs));
        }
        return new Dictionary<string, object>(fs);
    }

    public static string BuildBodyJson(Dictionary<string, object> candidate)
    {
        return JsonConvert.SerializeObject(candidate);
    }

    /// <summary>
    /// Sends one payload built by BuildBodyJson. A 401 is retried once with a refreshed token;
    /// every other failure throws a ResultSubmitException.
    /// </summary>
    public static async Task<ResultSubmitResponse> SubmitAsync(string bodyJson)
    {
        string url = CloudFunctionsBackend.Url(BackendService.Results, FUNCTION_NAME);
        string idToken = await CloudFunctionsBackend.GetIdTokenAsync(BackendService.Results, false) ?? "";
        if (string.IsNullOrEmpty(idToken))
            throw new ResultSubmitException(0, "missing_id_token", "Could not get a Firebase ID token (user signed out?).");

        try
        {
            return await PostAsync(url, bodyJson, idToken);
        }
        catch (ResultSubmitException e) when (e.IsUnauthorized)
        {
            idToken = await CloudFunctionsBackend.GetIdTokenAsync(BackendService.Results, true) ?? "";
            if (string.IsNullOrEmpty(idToken))
                throw;
            return await PostAsync(url, bodyJson, idToken);
        }
    }

    /// <summary>One line on where the result ranks, for the log.</summary>
    public static string Describe(ResultSubmitResponse.Ranking ranking)
    {
        if (ranking == null)
            return "no ranking";

        string position = ranking.position.HasValue ? $"position {ranking.position}" : "unranked";
        string best = ranking.previousBestScore < 0 ? "first score" : $"previous best {ranking.previousBestScore}";
        return $"{position} ({best})";
    }

    private static async Task<ResultSubmitResponse> PostAsync(string url, string bodyJson, string idToken)
    {
        using (UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST))
        {
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyJson ?? "{}"));
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("Authorization", "Bearer " + idToken);
            request.timeout = TIMEOUT_SECONDS;

            UnityWebRequestAsyncOperation operation = request.SendWebRequest();
            while (!operation.isDone)
                await Task.Yield();

            bool protocolError = request.result == UnityWebRequest.Result.ProtocolError;
            long statusCode = request.responseCode;
            string body = request.downloadHandler.text;

            if (request.result != UnityWebRequest.Result.Success)
            {
                throw new ResultSubmitException(protocolError ? statusCode : 0, TryParseErrorCode(body),
                    string.IsNullOrEmpty(body) ? request.error : body);
            }

            ResultSubmitResponse response;
            try
            {
                response = JsonConvert.DeserializeObject<ResultSubmitResponse>(body);
            }
            catch (Exception e)
            {
                throw new ResultSubmitException(statusCode, "invalid_response", e.Message + " | Raw: " + body);
            }

            if (response == null)
                throw new ResultSubmitException(statusCode, "invalid_response", body);
            return response;
        }
    }

    private static string TryParseErrorCode(string body)
    {
        if (string.IsNullOrWhiteSpace(body))
            return null;
        try
        {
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
/// What 'submitResult' answers for a stored result.
/// </summary>
[Serializable]
public class ResultSubmitResponse
{
    /// <summary>True when the function already had this result id and stored nothing new.</summary>
    public bool duplicate;

    public Ranking ranking;
    public Streak streak;
    public Totals totals;

    [Serializable]
    public class Ranking
    {
        public int? position;
        /// <summary>-1 when the player had no score on this board before.</summary>
        public int previousBestScore = -1;
    }

    [Serializable]
    public class Streak
    {
        public int currentDays;
    }

    [Serializable]
    public class Totals
    {
        public int trainings;
    }
}

/// <summary>
/// An HTTP failure from 'submitResult', carrying the function's machine-readable error code.
/// </summary>
public class ResultSubmitException : Exception
{
    /// <summary>HTTP status code, or 0 for a network error.</summary>
    public long StatusCode { get; }

    public string ErrorCode { get; }

    /// <summary>Raw response body, for the log.</summary>
    public string Body { get; }

    public bool IsUnauthorized => StatusCode == 401;

    /// <summary>The function rejected the payload itself: sending the same bytes again fails again.</summary>
    public bool IsInvalidPayload => StatusCode == 400;

    public ResultSubmitException(long statusCode, string errorCode, string body)
        : base($"submitResult HTTP {statusCode}{(string.IsNullOrEmpty(errorCode) ? "" : $" {errorCode}")}: {body}")
    {
        StatusCode = statusCode;
        ErrorCode = errorCode;
        Body = body;
    }
}
