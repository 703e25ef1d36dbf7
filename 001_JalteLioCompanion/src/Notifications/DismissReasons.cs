namespace JalteLio.Companion.Notifications;

/// <summary>
/// Companion-side notification vocabulary, mirrored with the engine's analytics constants.
/// </summary>
internal static class DismissReasons {
    /// <summary>
    /// Sent as the dismiss reason and mirrored with the engine's strings, so the values must not
    /// change here alone.
    /// </summary>
    public const string USER_CANCELED = "user_canceled";
    public const string TIMED_OUT = "timed_out";
    public const string APPLICATION_HIDDEN = "application_hidden";
    public const string OTHER = "other";
}
