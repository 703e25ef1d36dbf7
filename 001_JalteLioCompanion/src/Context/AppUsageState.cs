using System;
using System.Text.Json.Serialization;

namespace JalteLio.Companion.Context;

/// <summary>
/// Remembers, on disk, the last local date the app was seen running.
/// </summary>
internal sealed class AppUsageState
{
    private static readonly JsonStore<StateFile> _store = new("app-usage.json", "app usage state");

    private readonly object _lock = new();
    private StateFile _file = new();

    public static string StatePath => _store.FilePath;

    public static AppUsageState Load()
    {
        var state = new AppUsageState();
        StateFile? loaded = _store.Read().Value;
        if (loaded != null)
        {
            state._file = loaded;
            Log.Info($"App usage state loaded - last seen {loaded.LastSeenDate ?? "(never)"}.");
        }

        return state;
    }

    /// <summary>True when the app was seen running on the current local date.</summary>
    public bool OpenedToday
    {
        get
        {
            lock (_lock)
            {
                // Dates compare as strings in the local calendar, so OpenedToday turns false at
                // local midnight.
                return _file.LastSeenDate == Today();
            }
        }
    }

    /// <summary>Records today's date when the app is running.</summary>
    public void Observe(bool isRunning)
    {
        if (!isRunning)
        {
            return;
        }

        lock (_lock)
        {
            string today = Today();
            // Only the first sighting each day writes the file.
            if (_file.LastSeenDate == today)
            {
                return;
            }

            _file.LastSeenDate = today;
            Save();
        }

        Log.Info("App seen running -> marked as opened today.");
    }

    private static string Today()
    {
        // Local date, matching how the day boundary is meant for the person.
        return DateTime.Now.ToString("yyyy-MM-dd");
    }

    private void Save()
    {
        _store.Write(_file);
    }

    internal sealed class StateFile
    {
        public string? LastSeenDate { get; set; }
    }
}
