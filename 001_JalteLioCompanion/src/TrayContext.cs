using System.Diagnostics;
using JalteLio.Companion.Analytics;
using JalteLio.Companion.Context;
using JalteLio.Companion.Localization;
using JalteLio.Companion.Notifications;
using JalteLio.Companion.Processing;
using JalteLio.Companion.Signals;

namespace JalteLio.Companion;

/// <summary>
/// The composition root: builds every part of the companion, joins them, and puts the tray icon up
/// with a menu for what only the tray does.
/// </summary>
internal sealed class TrayContext : ApplicationContext
{
    private const int MAX_THROTTLE_ATTEMPTS = 3;
    private const int THROTTLE_RETRY_SECONDS = 60;

    private readonly CompanionConfig _config;
    private readonly PlayerPrefsReader _prefs;
    private readonly SignalHub _signals;
    private readonly NotifyIcon _tray;
    private readonly ToolStripMenuItem _notificationsItem;

    public TrayContext() : this(CompanionConfig.Load())
    {
    }

    internal TrayContext(CompanionConfig config)
    {
        _config = config;
        _prefs = new PlayerPrefsReader(config.PlayerPrefsCompany);
        if (string.IsNullOrWhiteSpace(config.AnalyticsEnvironment))
            config.AnalyticsEnvironment = AnalyticsEnvironments.ForCompanion(InstalledProductName(), _prefs.Root?.ProductName);

        Localizer = new Localizer(new GoogleSheetSource(config));
        Localizer.LoadCache();
        Preferences = NotificationPreferences.Load();
        Suppression = new SuppressionPolicy(config);
        League = new LeagueSignalSource(config);
        Clock = new ClockSignalSource(config);
        var context = new ContextHub()
            .Add(new TimeContextProvider())
            .Add(new PlayerContextProvider(_prefs, TrainingCatalog.Load()))
            .Add(new LeagueContextProvider(League))
            .Add(new AppContextProvider(config, AppUsageState.Load()));
        Notifier = new ToastNotifier(config.ToastSeconds);
        Engine = new NotificationEngine(config, context, [new BuiltInRuleSource()], Notifier, Suppression, Preferences, Localizer);
        Reporter = new CompanionAnalyticsReporter(config, new AnalyticsClient(config, AnalyticsIdentity.Load(_prefs)));

        Engine.Fired += Reporter.ReportNotificationFired;
        Engine.Blocked += Reporter.ReportNotificationBlocked;
        Notifier.Dismissed += Reporter.ReportNotificationDismissed;
        Notifier.Activated += OnToastActivated;
        NotificationCatalogWriter.Write(Engine.Rules);

        _notificationsItem = new ToolStripMenuItem("Notifications", null, (_, _) => ToggleNotifications());
        // The watcher delivers on this thread's Windows Forms context, which Application.Run would only install later.
        if (SynchronizationContext.Current is not WindowsFormsSynchronizationContext)
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        Preferences.WatchForExternalEdits();
        Preferences.Changed += UpdateNotificationsItem;
        UpdateNotificationsItem();

        _signals = new SignalHub().Add(League).Add(Clock);
        _signals.SignalRaised += Engine.OnSignal;
        _tray = BuildTray();
        _signals.StartAll();

        Autostart.WriteState();
        Reporter.ReportSessionStart(Autostart.IsEnabled, Engine.Rules.Count, Engine.RuleSourceNames, Language);
        CopyRefresh = Task.Run(RefreshCopyAsync);
        Log.Info("Companion started.");
    }

    internal Localizer Localizer { get; }
    internal NotificationPreferences Preferences { get; }
    internal SuppressionPolicy Suppression { get; }
    internal LeagueSignalSource League { get; }
    internal ClockSignalSource Clock { get; }
    internal ToastNotifier Notifier { get; }
    internal NotificationEngine Engine { get; }
    internal CompanionAnalyticsReporter Reporter { get; }
    internal ContextMenuStrip Menu => _tray.ContextMenuStrip;
    /// <summary>The first fetch of the copy, started with the companion.</summary>
    internal Task CopyRefresh { get; private set; }

    private string Language => _prefs.GetString(PlayerPrefKeys.LANGUAGE_SUFIX, null) ?? LocalizationDefaults.LANGUAGE;

    private NotifyIcon BuildTray()
    {
        var pause = new ToolStripMenuItem("Pause notifications") { CheckOnClick = true };
        pause.CheckedChanged += (_, _) =>
        {
            Suppression.IsPaused = pause.Checked;
            Log.Info(pause.Checked ? "Notifications paused from the tray." : "Notifications resumed from the tray.");
        };
        var menu = new ContextMenuStrip();
        menu.Items.AddRange(
        [
            new ToolStripMenuItem("Open the game", null, (_, _) => OpenGame(OpenSources.TRAY_MENU, null)),
            _notificationsItem,
            pause,
            new ToolStripSeparator(),
            new ToolStripMenuItem("Send test event", null, (_, _) => _ = SendTestEventAsync()),
            new ToolStripMenuItem("Reload rules", null, (_, _) => ReloadRules()),
            new ToolStripMenuItem("Reset state", null, (_, _) => Engine.ResetState()),
            new ToolStripMenuItem("Capture context", null, (_, _) => Log.Info($"Context: {Engine.CaptureContext()}")),
            new ToolStripMenuItem("Open log", null, (_, _) => OpenLog()),
            new ToolStripSeparator(),
            new ToolStripMenuItem("Quit", null, (_, _) => Quit()),
        ]);
        var tray = new NotifyIcon
        {
            Icon = SystemIcons.Application,
            Text = "JalteLio Companion",
            ContextMenuStrip = menu,
            Visible = true,
        };
        tray.DoubleClick += (_, _) => OpenGame(OpenSources.TRAY_DOUBLE_CLICK, null);
        return tray;
    }

    private async Task RefreshCopyAsync()
    {
        var language = Language;
        for (var attempt = 1; attempt <= MAX_THROTTLE_ATTEMPTS; attempt++)
        {
            if (await Localizer.RefreshAsync().ConfigureAwait(false) != LocalizationResult.Throttled)
                break;
            var retrySeconds = THROTTLE_RETRY_SECONDS * attempt;
            Reporter.ReportLocalizationThrottled(attempt, retrySeconds, language);
            if (attempt < MAX_THROTTLE_ATTEMPTS)
                await Task.Delay(TimeSpan.FromSeconds(retrySeconds)).ConfigureAwait(false);
        }

        var missing = Engine.FindMissingCopy(language);
        if (missing.Count > 0)
        {
            Log.Warn($"{missing.Count} copy key(s) missing for '{language}': {string.Join(", ", missing)}");
            Reporter.ReportMissingCopy(missing.Count, language, Localizer.Count);
        }
    }

    private void OnToastActivated(IReadOnlyDictionary<string, string> arguments)
    {
        arguments.TryGetValue(ToastArgumentKeys.FIRING_ID, out var firingId);
        arguments.TryGetValue(ToastArgumentKeys.NOTIFICATION_ID, out var notificationId);
        arguments.TryGetValue(ToastArgumentKeys.ACTION, out var action);
        Reporter.ReportNotificationClicked(firingId, notificationId ?? "", action ?? NotificationActions.OPEN);
        if (action is NotificationActions.OPEN or NotificationActions.TRAIN)
            OpenGame(OpenSources.TOAST, (firingId == null ? null : Reporter.RuleFor(firingId)) ?? notificationId);
        else if (action == NotificationActions.OPEN_LOG)
            OpenLog();
    }

    /// <summary>Starts the game from the path it left in PlayerPrefs, unless it is already running.</summary>
    private void OpenGame(string source, string? ruleId)
    {
        var wasRunning = ProcessProbe.IsAnyRunning(_config.AppNames);
        Reporter.ReportAppOpened(source, wasRunning, ruleId);
        if (wasRunning)
            return;
        var path = _prefs.GetString(PlayerPrefKeys.PLAYER_EXE_PATH, null);
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            Log.Warn($"The game's path is not known ('{path}') - it cannot be opened.");
            return;
        }
        Start(path!);
    }

    private async Task SendTestEventAsync()
    {
        var accepted = await Reporter.SendTestEventAsync(OpenSources.TRAY_MENU, Engine.CaptureContext(), Language);
        _tray.ShowBalloonTip(5000, "JalteLio Companion", accepted ? "Test event accepted." : "Test event not sent - see the log.", ToolTipIcon.Info);
    }

    private void ReloadRules()
    {
        Engine.ReloadRules();
        NotificationCatalogWriter.Write(Engine.Rules);
    }

    /// <summary>The notifications switch turns every group (and every ungrouped rule) on or off together.</summary>
    private void ToggleNotifications()
    {
        var enabled = !_notificationsItem.Checked;
        foreach (var rule in Engine.Rules)
        {
            if (NotificationGroups.IsNone(rule.Group))
                Preferences.SetRule(rule.Id, enabled);
            else
                Preferences.SetGroup(rule.Group, enabled);
        }
        UpdateNotificationsItem();
        Reporter.ReportSettingChanged(SettingNames.NOTIFICATIONS, enabled);
    }

    private void UpdateNotificationsItem() =>
        _notificationsItem.Checked = Engine.Rules.Any(rule => Preferences.IsRuleEnabled(rule));

    private void OpenLog() => Start(Log.FilePath);

    private static void Start(string path)
    {
        try
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
        }
        catch (Exception ex)
        {
            Log.Error($"Could not open '{path}'.", ex);
        }
    }

    private string? InstalledProductName()
    {
        var path = _prefs.GetString(PlayerPrefKeys.PLAYER_EXE_PATH, null);
        try
        {
            return string.IsNullOrWhiteSpace(path) || !File.Exists(path) ? null : FileVersionInfo.GetVersionInfo(path).ProductName;
        }
        catch (Exception ex)
        {
            Log.Warn($"Could not read the game's product name: {ex.Message}");
            return null;
        }
    }

    private void Quit()
    {
        Reporter.ReportQuit();
        ExitThread();
    }

    protected override void ExitThreadCore()
    {
        _signals.Dispose();
        Engine.CancelPending();
        Notifier.Dispose();
        Preferences.Dispose();
        _tray.Visible = false;
        _tray.Dispose();
        Log.Info("Companion stopped.");
        base.ExitThreadCore();
    }
}
