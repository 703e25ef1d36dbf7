using System;

namespace JalteLio.Companion.Analytics;

/// <summary>
/// The analytics environments an event can be sent to, derived from the game's product name.
///
/// A product name ending in "-Dev" maps to dev, one ending in "-Beta" to beta, anything else to production.
/// </summary>
internal static class AnalyticsEnvironments
{
    public const string PRODUCTION = "production";
    public const string BETA = "beta";
    public const string DEV = "dev";

    private const string DEV_SUFFIX = "-Dev";
    private const string BETA_SUFFIX = "-Beta";

    /// <summary>
    /// Prefers the installed executable's product name over the one stored in PlayerPrefs.
    /// </summary>
    public static string ForCompanion(string? installedProductName, string? prefsProductName)
    {
        // Null, not blank, triggers the fallback; a blank installed name is used and maps to dev.
        return ForProductName(installedProductName ?? prefsProductName);
    }

    /// <summary>
    /// A missing name reads as DEV rather than production, so a production dataset never silently
    /// absorbs traffic it cannot identify.
    /// </summary>
    public static string ForProductName(string? productName)
    {
        if (string.IsNullOrWhiteSpace(productName))
        {
            return DEV;
        }

        // Suffixes match case-insensitively, so "Game-dev" is dev too.
        if (productName.EndsWith(DEV_SUFFIX, StringComparison.OrdinalIgnoreCase))
        {
            return DEV;
        }

        if (productName.EndsWith(BETA_SUFFIX, StringComparison.OrdinalIgnoreCase))
        {
            return BETA;
        }

        return PRODUCTION;
    }
}
