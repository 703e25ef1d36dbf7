namespace JalteLio.Companion.Context;

internal static class LocalizationDefaults {
    /// <remarks>Every notification rule ships English, and a missing catalog must not block it.</remarks>
    public const string LANGUAGE = "en";
}
