using System;
using System.Threading.Tasks;

/// <summary>
/// Resolves cloud function URLs for a backend service (production or local emulator) and hands out
/// the Firebase id token for authenticated calls.
/// </summary>
public static class CloudFunctionsBackend
{
    public const string PRODUCTION_BASE_URL = "https://functions.training-backend.example";

    public const string EMULATOR_BASE_URL = "http://127.0.0.1:5001/your-project-id/europe-west1";

    /// <summary>
    /// Emulator routing is off for every service, so Url and Resolve never yield emulator
    /// addresses and TargetName always reports "production".
    /// </summary>
    public static bool UsesEmulator(BackendService service)
    {
        return false;
    }

    public static string TargetName(BackendService service)
    {
        if (!UsesEmulator(service))
            return "production";
        return "emulator";
    }

    public static string Url(BackendService service, string functionName)
    {
        // CLOUD_FUNCTIONS_URL, when set, points the functions at another server (e.g. one on this machine).
        return (UsesEmulator(service) ? EMULATOR_BASE_URL : Environment.GetEnvironmentVariable("CLOUD_FUNCTIONS_URL") ?? PRODUCTION_BASE_URL) + "/" + functionName;
    }

    public static string ProductionUrl(string functionName)
    {
        return PRODUCTION_BASE_URL + "/" + functionName;
    }

    /// <summary>
    /// Rewrites only URLs that start with the production base, compared case-insensitively, keeping
    /// the path after it; other URLs and null or empty pass through unchanged.
    /// </summary>
    public static string Resolve(BackendService service, string url)
    {
        if (string.IsNullOrEmpty(url))
            return url;

        if (!UsesEmulator(service) || !url.StartsWith(PRODUCTION_BASE_URL, StringComparison.OrdinalIgnoreCase))
            return url;

        return EMULATOR_BASE_URL + url.Substring(PRODUCTION_BASE_URL.Length);
    }

    /// <summary>
    /// The service argument does not affect which token is returned; every backend gets the same
    /// Firebase id token.
    /// </summary>
    public static Task<string> GetIdTokenAsync(BackendService service, bool forceRefresh = false)
    {
        return PlayerDB.GetFirebaseIdTokenAsync(forceRefresh);
    }
}
