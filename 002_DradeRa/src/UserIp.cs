using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Where the player connects from, looked up once at startup from the IP lookup service.
/// </summary>
public static class UserIp
{
    /// <summary>
    /// Address of the IP lookup service, answering JSON with country_code and region_code. Empty
    /// leaves the lookup off, and country and region stay as the profile has them.
    /// </summary>
    public static string LookupUrl = "";

    /// <summary>Null until a lookup has succeeded.</summary>
    public static IpData IpData { get; private set; }

    public static event Delegates.VoidVoidDelegate OnIpDataLoaded;

    public static IEnumerator LoadIpData()
    {
        if (string.IsNullOrEmpty(LookupUrl))
        {
            Debug.LogWarning(">>>UserIp: no IP lookup address set, country and region are not looked up.");
            yield break;
        }

        using (UnityWebRequest request = UnityWebRequest.Get(LookupUrl))
        {
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning(">>>UserIp: IP lookup failed: " + request.error);
                yield break;
            }

            try
            {
                IpData = JsonUtility.FromJson<IpData>(request.downloadHandler.text);
            }
            catch (Exception e)
            {
                Debug.LogWarning(">>>UserIp: IP lookup answer could not be read: " + e.Message);
                yield break;
            }
        }

        if (IpData != null)
            OnIpDataLoaded?.Invoke();
    }
}

/// <summary>
/// The IP lookup's answer: ISO 3166-1 alpha-2 country and the region's code within it.
/// </summary>
[Serializable]
public class IpData
{
    public string country_code;
    public string region_code;

    /// <summary>
    /// The ISO 3166-2 code, e.g. country "ES" and region "MD" give "ES-MD"; empty when either is
    /// missing.
    /// </summary>
    public string GetIsoRegionCode()
    {
        if (string.IsNullOrEmpty(country_code) || string.IsNullOrEmpty(region_code))
            return "";
        return region_code.Contains("-") ? region_code : country_code + "-" + region_code;
    }
}
