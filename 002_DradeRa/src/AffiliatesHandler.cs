/*
 * Wraps two HTTP calls to an affiliates backend and turns every outcome into a small result enum,
 * so callers never see an exception. CheckAffiliateExists sends a GET with the code as a query
 * parameter and maps the JSON flag to Exists or NotExists. AssignAffiliateToUser POSTs a JSON body
 * of user id and code and maps the reply to Success or Error. Both resolve their endpoint through
 * CloudFunctionsBackend and poll the request with Task.Yield until it is done. A transport
 * failure, non-success result or thrown exception gives ConnectionError, except that HTTP 409 on
 * assignment gives Error_UserAlreadyHasAReferral.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public static class AffiliatesHandler
{
    private const int TIMEOUT_SECONDS = 20;
    /// <summary>
    /// HTTP 409 Conflict from the assign endpoint is the one status code given its own result;
    /// every other failing status maps to ConnectionError.
    /// </summary>
    private const int ERROR_CODE_ASSIGNED_REFERRAL = 409;

    public static async Task<CheckResult> CheckAffiliateExists(string affiliateCode)
    {
        try
        {
            string getUrl = $"{CloudFunctionsBackend.Resolve(BackendService.Affiliates, url: SoftwareURLs.GetAffiliateCheckURL())}?affiliateCode={affiliateCode}";

            using (UnityWebRequest request = UnityWebRequest.Get(getUrl))
            {
                // Mathf.Max keeps the timeout at 1 second or more, because UnityWebRequest treats
                // 0 as no timeout at all.
                request.timeout = Mathf.Max(1, TIMEOUT_SECONDS);
                request.SendWebRequest();

                // Polls instead of awaiting the operation; Task.Yield hands control back on each
                // pass, so the caller's thread is not blocked while the request runs.
                while(!request.isDone)
                {
                    await Task.Yield();
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($">>>{nameof(CheckAffiliateExists)}: Affilate Check error code: {request.responseCode} - Text: {request.downloadHandler.text}");
                    return CheckResult.ConnectionError;
                }

                CheckResponse result = JsonUtility.FromJson<CheckResponse>(request.downloadHandler.text);
                Debug.Log($">>>{nameof(CheckAffiliateExists)}: Affiliate with code exists: {result.exists} - Id: {result.id} ");
                // JsonUtility leaves a missing field at its default, so a successful reply without
                // exists reads as false and gives NotExists.
                return result.exists ? CheckResult.Exists : CheckResult.NotExists;
            }
        }
        catch (Exception e)
        {
            Debug.LogError($">>>{nameof(CheckAffiliateExists)}: Checking if affiliate exists threw an Exception: {e.Message}");
            return CheckResult.ConnectionError;
        }
    }

    public static async Task<AssignResult> AssignAffiliateToUser(string userId, string affiliateCode)
    {
        try
        {
            Debug.Log($">>>{nameof(AffiliatesHandler)}: Assigning referral {affiliateCode} to user {userId}...");
            string payload = JsonUtility.ToJson(new Payload { userId = userId, affiliateCode = affiliateCode });
         
            // The request is created with an empty string body, then its upload handler is
            // replaced below with the raw UTF-8 JSON to match the application/json header.
            using (UnityWebRequest request = UnityWebRequest.Post(
                CloudFunctionsBackend.Resolve(BackendService.Affiliates, url: SoftwareURLs.GetAffiliateAssignURL()),
                string.Empty))
            {
                request.SetRequestHeader("Content-Type", "application/json");
                request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(payload));
                request.timeout = Mathf.Max(1, TIMEOUT_SECONDS);
                UnityWebRequestAsyncOperation operation = request.SendWebRequest();

                while(!operation.isDone)
                {
                    await Task.Yield();
                }

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError($">>>{nameof(AssignAffiliateToUser)}: Affiliate Assignment error code: {request.responseCode} - Text: {request.downloadHandler.text}");
                    // A 409 reply becomes Error_UserAlreadyHasAReferral; any other failure, such
                    // as a timeout or a 500, becomes ConnectionError.
                    return request.responseCode == ERROR_CODE_ASSIGNED_REFERRAL ? AssignResult.Error_UserAlreadyHasAReferral : AssignResult.ConnectionError;
                }

                AssignAffiliateResponse result = JsonUtility.FromJson<AssignAffiliateResponse>(request.downloadHandler.text);
                Debug.Log($">>>{nameof(AssignAffiliateToUser)}: Affiliate Assignment success: {result.success} - Id: {result.affiliateId}");
                // HTTP success alone is not enough: success false in the body gives Error, which
                // callers can tell apart from ConnectionError.
                return result.success ? AssignResult.Success : AssignResult.Error;
            }
        }
        catch (Exception e)
        {
            Debug.LogError($">>>{nameof(AssignAffiliateToUser)}: Assigning affiliate threw an Exception: {e.Message}");
            return AssignResult.ConnectionError;
        }
    }

    public enum CheckResult
    {
        Exists,
        NotExists,
        ConnectionError
    }

    /// <summary>
    /// JsonUtility maps by field name, so these fields must match the JSON keys exactly.
    /// </summary>
    [Serializable]
    private class CheckResponse
    {
        public bool exists;
        public string id = "";
    }

    public enum AssignResult
    {
        Success,
        Error,
        Error_UserAlreadyHasAReferral,
        ConnectionError
    }    
    
    [Serializable]
    private class AssignAffiliateResponse
    {
        public bool success;
        public string affiliateId = "";
    }

    [Serializable]
    private class Payload
    {
        public string userId;
        public string affiliateCode;
    }
}
