using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Current time in Unix seconds, taken from the IP lookup service's answer (its Date header) so
/// that a changed device clock does not move it.
/// </summary>
public static class TimestampIp
{
    public static async Task<long> GetTimestamp()
    {
        if (!string.IsNullOrEmpty(UserIp.LookupUrl))
        {
            using (UnityWebRequest request = UnityWebRequest.Head(UserIp.LookupUrl))
            {
                UnityWebRequestAsyncOperation operation = request.SendWebRequest();
                while (!operation.isDone)
                    await Task.Yield();

                if (request.result == UnityWebRequest.Result.Success
                    && DateTimeOffset.TryParse(request.GetResponseHeader("Date"), out DateTimeOffset serverTime))
                {
                    return serverTime.ToUnixTimeSeconds();
                }
            }
        }

        Debug.LogWarning(">>>TimestampIp: server time not available, using the device clock.");
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static DateTimeOffset TimestampToDateTimeOffset(long timestamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timestamp);
    }
}
