using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalteLio.Companion.Processing;

/// <summary>
/// The user's on/off switches for notifications - per group and per individual notification.
///
/// Unlike the rule catalog, this IS user data: notification-prefs.json starts empty and a missing or
/// corrupt file quietly means "everything on". Only switches the user has flipped live in it.
///
/// Both switches gate at delivery time, not rule evaluation, on purpose: turning a notification
/// off must not wipe the cooldown or the send count it already earned.
///
/// The tray's settings window writes this file directly, so WatchForExternalEdits() watches it and
/// reloads the in-memory copy when the file changes outside the companion. NotificationState is the
/// opposite: it is only mutated in memory and written on save, so there the companion is the
/// sole writer. The two files need the opposite conflict policies, which is why they differ.
/// </summary>
internal sealed class NotificationPreferences : IDisposable
{
    /// <summary>Bumped when notification-prefs.json's shape changes in a breaking way.</summary>
    public const int CURRENT_VERSION = 1;

    /// <summary>
    /// Long enough to swallow the two or three writes one tray save makes; each new event restarts
    /// the wait, so a burst gives one reload 250 ms after its last event.
    /// </summary>
    private const int DEBOUNCE_MILLISECONDS = 250;

    /// <summary>Absolute path of notification-prefs.json.</summary>
    public static string PreferencesPath => _store.FilePath;
    private static readonly JsonStore<PreferencesFile> _store =
        new("notification-prefs.json", "notification preferences");

    /// <summary>Reads the switches from disk; a missing or unreadable file means everything on.</summary>
    public static NotificationPreferences Load()
    {
        var preferences = new NotificationPreferences();
        // A failed read is ignored here, so the companion starts with every switch on rather than
        // refusing to start.
        preferences.ReadFromDisk(out _);
        // The lock only pairs with the other readers of _file; nothing else can see this instance
        // yet.
        lock (preferences._lock)
            Log.Info($"Notification preferences: {preferences._file.Groups.Count} group " +
                     $"and {preferences._file.Rules.Count} rule override(s).");
        return preferences;
    }

    /// <summary>
    /// True when a notification may be delivered. A rule must clear both its own switch and its
    /// group's. Groups can only be turned off deliberately - an absent key means on.
    /// </summary>
    public bool IsRuleEnabled(Notifications.NotificationRule rule) =>
        IsGroupEnabled(rule.Group) && (!rule.UserEditable || IsRuleEnabledByItself(rule.Id));

    public bool IsGroupEnabled(string groupId)
    {
        // A rule with no group has no group switch, so only its own switch can stop it.
        if (Notifications.NotificationGroups.IsNone(groupId))
            return true;
        lock (_lock)
            return !_file.Groups.TryGetValue(Notifications.NotificationGroups.Normalize(groupId), out bool enabled) || enabled;
    }

    /// <summary>
    /// An absent key means on; only an explicit false turns a rule off.
    /// </summary>
    public bool IsRuleEnabledByItself(string ruleId)
    {
        lock (_lock)
            return !_file.Rules.TryGetValue(ruleId, out bool enabled) || enabled;
    }

    public void SetGroup(string groupId, bool enabled)
        => Set(_file.Groups, Notifications.NotificationGroups.Normalize(groupId), enabled, "Group");

    public void SetRule(string ruleId, bool enabled)
        => Set(_file.Rules, ruleId, enabled, "Rule");

    /// <summary>
    /// Stores a switch, or removes it when it matches the default - the file only ever holds
    /// switches that differ from "on", so it stays small and reads cleanly when hand-edited.
    /// </summary>
    private void Set(Dictionary<string, bool> map, string id, bool enabled, string what)
    {
        lock (_lock)
        {
            if (enabled)
            {
                // Turning on removes the key, so the file only ever holds false values; nothing to
                // remove means nothing to save.
                if (!map.Remove(id))
                    return;   // already on
            }
            else
            {
                // Saving is skipped when the switch is already off, so a repeated click doesn't
                // rewrite the file.
                if (map.TryGetValue(id, out bool existing) && !existing)
                    return;   // already off
                map[id] = false;
            }
            // Save runs inside the lock so _lastWritten and _file can never disagree when a
            // watcher reload compares them.
            Save();
        }
        // Logged outside the lock to keep the locked section down to the dictionary change and the
        // write.
        Log.Info($"{what} '{id}' notifications turned {(enabled ? "on" : "off")}.");
    }

    /// <summary>
    /// Starts watching notification-prefs.json, so flipping a switch in the tray settings takes effect
    /// without restarting the companion. Fires Changed whenever the file changes on disk.
    ///
    /// FileSystemWatcher delivers on its own thread, so the raw events are marshalled onto the
    /// UI thread and coalesced into a single check there - the tray's own save typically touches
    /// the file two or three times, and one reload is plenty. Call this once, after the owning
    /// component is constructed; it captures the calling thread as the place to deliver from.
    /// </summary>
    public void WatchForExternalEdits()
    {
        // Null when called off a thread with a synchronization context; every watcher event is
        // then dropped in OnFileTouched.
        _uiThread = SynchronizationContext.Current;
        // A WinForms timer ticks on the UI thread, which is why it is only ever started and
        // stopped through _uiThread.
        _debounce = new System.Windows.Forms.Timer { Interval = DEBOUNCE_MILLISECONDS };
        _debounce.Tick += (_, _) =>
        {
            _debounce.Stop();
            ReloadIfChanged();
        };

        try
        {
            // Watches the folder filtered to the file name, so deleting and recreating the file is
            // still seen.
            _watcher = new FileSystemWatcher(Paths.DataDirectory, Path.GetFileName(PreferencesPath))
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
                EnableRaisingEvents = true,
            };
            _watcher.Changed += OnFileTouched;
            _watcher.Created += OnFileTouched;
            _watcher.Deleted += OnFileTouched;
            _watcher.Renamed += OnFileTouched;
            Log.Info($"Watching {PreferencesPath} for changes.");
        }
        catch (Exception ex)
        {
            // Failure to watch is logged, not thrown: the switches still work, they just need a
            // restart to pick up outside edits.
            Log.Error("Could not watch the notification preferences file.", ex);
        }
    }

    /// <summary>Lands on the watcher thread - bounce to the UI thread before touching the timer.</summary>
    private void OnFileTouched(object sender, FileSystemEventArgs e)
    {
        // Without a captured UI thread there is nowhere to run the timer, so the event is ignored.
        if (_uiThread is null)
            return;
        _uiThread.Post(_ =>
        {
            // Stop then Start restarts the countdown, which is what coalesces a burst of events
            // into one tick.
            _debounce?.Stop();
            _debounce?.Start();
        }, null);
    }

    private void ReloadIfChanged()
    {
        // An unreadable file keeps the current switches instead of turning everything back on
        // mid-session.
        if (!ReadFromDisk(out bool changed) || !changed)
            return;
        Log.Info("Notification preferences reloaded - changed outside the companion.");
        Changed?.Invoke();
    }

    /// <summary>False when the file exists but couldn't be read.</summary>
    private bool ReadFromDisk(out bool changed)
    {
        changed = false;

        // A deleted file means all switches on; changed is true only if something was actually off
        // before.
        if (!File.Exists(PreferencesPath))
        {
            lock (_lock)
            {
                changed = _file.Groups.Count > 0 || _file.Rules.Count > 0;
                _file = new PreferencesFile();
                // Cleared so that a later file matching the old text is still parsed and not
                // skipped as our own write.
                _lastWritten = "";
            }
            return true;
        }

        // Read outside the lock so file I/O never blocks IsRuleEnabled callers.
        var text = _store.ReadText();
        if (text is null)
            return false;

        lock (_lock)
        {
            // Same text as last written or loaded: skipped without parsing, and changed stays
            // false so Changed doesn't fire.
            if (text == _lastWritten)
                return true;   // our own Save() - no need to reload an identical file

            var loaded = _store.Deserialize(text);
            if (loaded is null)
                return false;

            // The parsed file replaces the old one whole, so removed keys fall back to on.
            _file = Normalize(loaded);
            _lastWritten = text;
            changed = true;
        }

        return true;
    }

    // The serializer hands the dictionaries back WITHOUT our comparer, so they are rebuilt with it.
    private static PreferencesFile Normalize(PreferencesFile loaded) => new()
    {
        Version = loaded.Version,
        Groups = new Dictionary<string, bool>(loaded.Groups, StringComparer.Ordinal),
        Rules = new Dictionary<string, bool>(loaded.Rules, StringComparer.Ordinal),
    };

    // ---- internals -------------------------------

    private readonly object _lock = new();
    /// <summary>
    /// Guarded by _lock: watcher reloads and UI reads can land on different threads.
    /// </summary>
    private PreferencesFile _file = new();

    /// <summary>
    /// Raw text of the last file this process wrote or loaded. One save typically raises several
    /// Changed events; from the second on the text matches what's already in memory, and this
    /// skips the parse entirely instead of reparsing it to throw away.
    /// </summary>
    private string _lastWritten = "";

    private FileSystemWatcher _watcher;
    private System.Windows.Forms.Timer _debounce;
    private SynchronizationContext _uiThread;

    /// <summary>
    /// Fires on the UI thread, after the in-memory switches have already been replaced.
    /// Only for outside edits.
    /// </summary>
    public event Action Changed;

    private void Save()
    {
        // Stamps the current version on every write, so an older file is upgraded on its first
        // change.
        _file.Version = CURRENT_VERSION;
        var serialized = _store.Write(_file);
        // A failed write leaves _lastWritten alone, so the next watcher event still reloads
        // whatever is on disk.
        if (serialized is not null)
            _lastWritten = serialized;
    }

    public void Dispose()
    {
        if (_watcher is not null)
        {
            // Events are stopped before unhooking so no new callback arrives while the watcher is
            // being disposed.
            _watcher.EnableRaisingEvents = false;
            _watcher.Changed -= OnFileTouched;
            _watcher.Created -= OnFileTouched;
            _watcher.Deleted -= OnFileTouched;
            _watcher.Renamed -= OnFileTouched;
            _watcher.Dispose();
            _watcher = null;
        }

        // Stopped before disposing so a queued tick can't reload after shutdown.
        _debounce?.Stop();
        _debounce?.Dispose();
        _debounce = null;
    }

    internal sealed class PreferencesFile
    {
        public int Version { get; set; } = CURRENT_VERSION;
        /// <summary>
        /// Ordinal keys: rule and group ids must match exactly, with no case folding.
        /// </summary>
        public Dictionary<string, bool> Groups { get; set; } = new(StringComparer.Ordinal);
        public Dictionary<string, bool> Rules { get; set; } = new(StringComparer.Ordinal);
    }
}
