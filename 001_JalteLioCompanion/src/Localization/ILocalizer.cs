namespace JalteLio.Companion.Localization;

/// <summary>
/// Resolves notification text. Every method fails open: a missing key returns null and a source
/// that cannot be reached changes nothing, because a notification must never be blocked by this.
/// </summary>
internal interface ILocalizer {
    /// <summary>
    /// The message for the language when remote, otherwise the English value from the rule file.
    /// Null when the key is not in the catalog — the caller decides what that means.
    /// </summary>
    string? Find(string key, string language);
}
