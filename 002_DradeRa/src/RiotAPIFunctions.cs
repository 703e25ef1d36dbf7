using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Calls to the game account service that the profile uses.
/// </summary>
public static class RiotAPIFunctions
{
    public static class RiotAPIServer
    {
        /// <summary>
        /// Address of the account lookup; "{gameName}" and "{tagLine}" are replaced by the escaped
        /// parts of the name. Empty leaves account linking off.
        /// </summary>
        public static string AccountLookupUrl = "";

        private const int TIMEOUT_SECONDS = 20;

        /// <summary>
        /// Checks an account name of the form "name#tag" and looks it up. On success the second
        /// value is the account's puuid; on failure it is the message to show.
        /// </summary>
        public static async Task<(bool, string)> ValidateUsername(string username)
        {
            string[] parts = (username ?? "").Trim().Split('#');
            if (parts.Length != 2 || parts[0].Trim().Length == 0 || parts[1].Trim().Length == 0)
                return (false, "Enter your account name as name#tag.");

            if (string.IsNullOrEmpty(AccountLookupUrl))
                return (false, "Account linking is not available.");

            string url = AccountLookupUrl
                .Replace("{gameName}", Uri.EscapeDataString(parts[0].Trim()))
                .Replace("{tagLine}", Uri.EscapeDataString(parts[1].Trim()));

            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                request.timeout = TIMEOUT_SECONDS;
                UnityWebRequestAsyncOperation operation = request.SendWebRequest();
                while (!operation.isDone)
                    await Task.Yield();

                if (request.result == UnityWebRequest.Result.ProtocolError && request.responseCode == 404)
                    return (false, "No account found with that name.");
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogWarning(">>>RiotAPIServer: account lookup failed: " + request.error);
                    return (false, "Could not check the account right now. Try again later.");
                }

                AccountResponse account;
                try
                {
                    account = JsonConvert.DeserializeObject<AccountResponse>(request.downloadHandler.text);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(">>>RiotAPIServer: account lookup answer could not be read: " + e.Message);
                    account = null;
                }

                return string.IsNullOrEmpty(account?.puuid)
                    ? (false, "No account found with that name.")
                    : (true, account.puuid);
            }
        }

        [Serializable]
        private class AccountResponse
        {
            public string puuid;
        }
    }
}
