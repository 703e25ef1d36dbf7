namespace JalteLio.Companion;

/// <summary>Keys of the PlayerPrefs the game writes, so the companion reads exactly the same ones.</summary>
internal static class PlayerPrefKeys {
    /// <summary>
    /// The spelling must stay as it is, because it has to match the key the game writes.
    /// </summary>
    public const string LANGUAGE_SUFIX = "languageSufix";
    public const string REMEMBER = "remember";
    public const string LAST_SELECTED_TRAINING = "LastSelectedTraining";
    public const string PLAYER_EXE_PATH = "companionAppExePath";
    public const string CACHED_PLAYER_KEY = "companionCachedPlayerKey";

    /// <remarks>Read only, for continuity between the two players. Never written by the companion.</remarks>
    public const string UNITY_ANALYTICS_USER_ID = "UnityAnalyticsUserId";
}
