using System.Text.Json;

namespace JalteLio.Companion;

/// <summary>
/// The companion's settings, from companion.settings.json beside the executable (or the file named
/// by JALTELIO_COMPANION_SETTINGS). A key the file leaves out keeps its default here; a missing or
/// unreadable file gives the defaults.
/// </summary>
internal sealed class CompanionConfig
{
    public const string FILE_NAME = "companion.settings.json";
    public const string PATH_VARIABLE = "JALTELIO_COMPANION_SETTINGS";

    public bool AnalyticsEnabled { get; set; } = true;
    public string AnalyticsProjectId { get; set; } = "";
    /// <summary>Left blank, it is derived from the game's product name (AnalyticsEnvironments.ForCompanion).</summary>
    public string AnalyticsEnvironment { get; set; } = "";
    /// <summary>The collect endpoint with {0} project and {1} environment; null for the real one.</summary>
    public string? AnalyticsCollectUrl { get; set; }

    public bool LeagueDetectionEnabled { get; set; } = true;
    public string[] LeagueClientNames { get; set; } = [];
    public string[] LeagueGameNames { get; set; } = [];
    public int LeaguePollSeconds { get; set; } = 5;
    public int ClockTickSeconds { get; set; } = 60;
    /// <summary>Process names of the game itself (app.running).</summary>
    public string[] AppNames { get; set; } = [];

    public string LocalizationSheetId { get; set; } = "";
    public string LocalizationKeyPrefix { get; set; } = "COMPANION.";
    /// <summary>The sheet export's base, which the sheet id follows; null for the real one.</summary>
    public string? LocalizationSheetBaseUrl { get; set; }

    public bool SuppressNotificationsInGame { get; set; } = true;
    public int MaxNotificationsPerDay { get; set; } = 2;
    public bool ReportConditionFailures { get; set; }
    public int ToastSeconds { get; set; } = 15;

    /// <summary>The company folder under HKCU\Software whose product keys hold the game's PlayerPrefs.</summary>
    public string PlayerPrefsCompany { get; set; } = "JalteLio";

    public static CompanionConfig Load()
    {
        var path = Environment.GetEnvironmentVariable(PATH_VARIABLE);
        if (string.IsNullOrWhiteSpace(path))
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FILE_NAME);
        try
        {
            var config = JsonSerializer.Deserialize<CompanionConfig>(File.ReadAllText(path!),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip });
            Log.Info($"Settings loaded from {path}.");
            return config ?? new CompanionConfig();
        }
        catch (Exception ex)
        {
            Log.Warn($"Settings not read from {path} ({ex.Message}) - using the defaults.");
            return new CompanionConfig();
        }
    }
}
