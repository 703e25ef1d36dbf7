using System;
using System.Collections.Generic;

namespace JalteLio.Companion.Localization;

/// <summary>
/// Every translatable string the sheet has, keyed exactly as the sheet keys them.
/// </summary>
internal sealed class LocalizationCatalog
{
    public const string FALLBACK_LANGUAGE = "en";

    /// <summary>Key -> language -> text. The outer dictionary is the whole catalog.</summary>
    public Dictionary<string, Dictionary<string, string>> Strings { get; set; } =
        new(StringComparer.Ordinal);

    /// <summary>
    /// Hash of the parsed content, not of the response bytes.
    /// </summary>
    public string Hash { get; set; } = "";

    public DateTime FetchedUtc { get; set; }

    public int Count => Strings.Count;

    /// <summary>
    /// The text for the key in the requested language, falling back to English when the requested
    /// language has no usable text. Null when the key is unknown or neither language has text for it.
    /// </summary>
    public string? Find(string key, string language)
    {
        if (!Strings.TryGetValue(key, out Dictionary<string, string>? byLanguage))
        {
            return null;
        }

        // The requested language wins; English is tried only when it has nothing usable.
        return Usable(byLanguage, language) ?? Usable(byLanguage, FALLBACK_LANGUAGE);
    }

    private static string? Usable(Dictionary<string, string> byLanguage, string language)
    {
        // Languages are stored lowercased by the parser, so the lookup lowercases too.
        return byLanguage.TryGetValue(language.ToLowerInvariant(), out string? text)
            && !string.IsNullOrWhiteSpace(text)
            ? text
            : null;
    }
}

/// <summary>Raised when the source refuses the request for rate limiting (HTTP 429).</summary>
internal sealed class LocalizationThrottledException : Exception
{
    public LocalizationThrottledException(string message) : base(message)
    {
    }
}
