using Microsoft.Win32;

namespace JalteLio.Companion;

/// <summary>
/// The companion's own login entry (the current user's Run key), and companion.json, which tells the
/// game where the companion lives and whether it holds that entry (shape: the game's CompanionState).
/// </summary>
internal static class Autostart
{
    public const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
    public const string VALUE_NAME = "JalteLioCompanion";
    public const int STATE_VERSION = 1;

    private static readonly JsonStore<StateFile> _store = new("companion.json", "companion state");

    /// <summary>Absolute path of companion.json, the file the game's CompanionPaths.StatePath names.</summary>
    public static string StatePath => _store.FilePath;

    public static string ExecutablePath => typeof(Autostart).Assembly.Location;

    public static bool IsEnabled
    {
        get
        {
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(RUN_KEY);
                return key?.GetValue(VALUE_NAME) != null;
            }
            catch (Exception ex)
            {
                Log.Warn($"Could not read the login entry: {ex.Message}");
                return false;
            }
        }
    }

    public static void SetEnabled(bool enabled)
    {
        try
        {
            using var key = Registry.CurrentUser.CreateSubKey(RUN_KEY);
            if (enabled)
                key.SetValue(VALUE_NAME, "\"" + ExecutablePath + "\"");
            else
                key.DeleteValue(VALUE_NAME, throwOnMissingValue: false);
            Log.Info($"Autostart {(enabled ? "enabled" : "disabled")}.");
        }
        catch (Exception ex)
        {
            Log.Error("Could not change the login entry.", ex);
        }
        WriteState();
    }

    /// <summary>Writes companion.json from the login entry as it is now.</summary>
    public static void WriteState()
    {
        _store.Write(new StateFile
        {
            Version = STATE_VERSION,
            CompanionVersion = typeof(Autostart).Assembly.GetName().Version?.ToString() ?? "unknown",
            ExecutablePath = ExecutablePath,
            AutostartEnabled = IsEnabled,
        });
    }

    internal sealed class StateFile
    {
        public int Version { get; set; }
        public string CompanionVersion { get; set; } = "";
        public string ExecutablePath { get; set; } = "";
        public bool AutostartEnabled { get; set; }
    }
}
