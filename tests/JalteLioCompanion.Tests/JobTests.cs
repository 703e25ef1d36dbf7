using System.Diagnostics;
using System.Text.Json;
using JalteLio.Companion.Analytics;
using JalteLio.Companion.Context;
using JalteLio.Companion.Notifications;
using JalteLio.Companion.Processing;
using JalteLio.Companion.Signals;
using Microsoft.Win32;
using Xunit;

namespace JalteLio.Companion.Tests;

/// <summary>One test per job of the companion, through the parts as TrayContext joins them.</summary>
public sealed class JobTests : CompanionTest
{
    private static readonly TimeSpan WAIT = TimeSpan.FromSeconds(10);

    private static JsonElement Read(string path) => JsonDocument.Parse(File.ReadAllText(path)).RootElement;

    private static Button ToastButton(Form toast, string action) =>
        toast.Controls.OfType<Button>().Single(button =>
            ((IReadOnlyDictionary<string, string>)button.Tag)[ToastArgumentKeys.ACTION] == action);

    [Fact]
    public void C1_Autostart_WritesLoginEntryAndStateForTheGame()
    {
        var wasEnabled = Autostart.IsEnabled;
        try
        {
            Autostart.SetEnabled(true);
            using (var run = Registry.CurrentUser.OpenSubKey(Autostart.RUN_KEY))
                Assert.Contains(Autostart.ExecutablePath, (string)run!.GetValue(Autostart.VALUE_NAME));
            var state = Read(Path.Combine(DataDirectory, "companion.json"));
            Assert.True(state.GetProperty("autostartEnabled").GetBoolean());
            Assert.Equal(Autostart.ExecutablePath, state.GetProperty("executablePath").GetString());

            Autostart.SetEnabled(false);
            Assert.False(Autostart.IsEnabled);
            Assert.False(Read(Autostart.StatePath).GetProperty("autostartEnabled").GetBoolean());
        }
        finally
        {
            Autostart.SetEnabled(wasEnabled);
        }
    }

    [Fact]
    public void C2_SecondInstanceIsRefused_AndTrayMenuItemsAct()
    {
        using (new InstanceMutex(true, "JalteLio.Companion.Test", out var first))
        using (new InstanceMutex(true, "JalteLio.Companion.Test", out var second))
        {
            Assert.True(first);
            Assert.False(second);
        }

        var tray = new TrayContext(Config());
        var items = tray.Menu.Items.OfType<ToolStripMenuItem>().ToDictionary(item => item.Text);
        items["Pause notifications"].PerformClick();
        Assert.True(tray.Suppression.IsPaused);
        items["Quit"].PerformClick();
        Assert.NotNull(Services.WaitForEvent(CompanionEvents.QUIT, WAIT));
    }

    [Fact]
    public void C3_LeagueClientOpening_FiresToast_AndClickAndDismissAreReported()
    {
        var config = Config();
        var tray = new TrayContext(config);
        try
        {
            tray.CopyRefresh.Wait(WAIT);
            tray.League.Poll();
            // The client "starts": a running process now carries a configured name.
            config.LeagueClientNames = [Process.GetCurrentProcess().ProcessName];
            tray.League.Poll();
            Assert.True(PumpUntil(() => tray.Notifier.OpenToasts.Count == 1));
            ToastButton(tray.Notifier.OpenToasts[0], NotificationActions.OPEN).PerformClick();
            var clicked = Services.WaitForEvent(CompanionEvents.NOTIFICATION_CLICKED, WAIT);
            Assert.Contains("train-while-you-queue", clicked!.Json);
            Assert.NotNull(Services.WaitForEvent(CompanionEvents.APP_OPENED, WAIT));

            config.LeagueClientNames = [];
            tray.League.Poll();
            config.LeagueClientNames = [Process.GetCurrentProcess().ProcessName];
            tray.League.Poll();
            Assert.True(PumpUntil(() => tray.Notifier.OpenToasts.Count == 1));
            ToastButton(tray.Notifier.OpenToasts[0], NotificationActions.DISMISS).PerformClick();
            var dismissed = Services.WaitForEvent(CompanionEvents.NOTIFICATION_DISMISSED, WAIT);
            Assert.Contains(DismissReasons.USER_CANCELED, dismissed!.Json);
        }
        finally
        {
            tray.ExitThread();
        }
    }

    [Fact]
    public void C4_CopyComesFromTheSheet_AndIsCachedForTheNextStart()
    {
        var tray = new TrayContext(Config());
        tray.CopyRefresh.Wait(WAIT);
        tray.ExitThread();
        Assert.Equal("In the queue?", tray.Localizer.Find("COMPANION.QUEUE_TITLE", "es"));
        Assert.Null(tray.Localizer.Find("OTHER.KEY", "en"));

        var offline = Config();
        offline.LocalizationSheetId = "";
        var next = new TrayContext(offline);
        next.CopyRefresh.Wait(WAIT);
        next.ExitThread();
        Assert.True(File.Exists(Path.Combine(DataDirectory, "localization.json")));
        Assert.Equal("Buena partida", next.Localizer.Find("COMPANION.POST_GAME_TITLE", "es"));
    }

    [Fact]
    public void C5_AnalyticsReceivesSessionStartAndFiring()
    {
        WritePrefs("Game-Beta", (PlayerPrefKeys.CACHED_PLAYER_KEY, "player-1"));
        var tray = new TrayContext(Config());
        try
        {
            var start = Services.WaitForEvent(CompanionEvents.SESSION_START, WAIT);
            Assert.Equal("beta", start!.Environment);
            Assert.Contains("\"userID\":\"player-1\"", start.Json);

            tray.CopyRefresh.Wait(WAIT);
            tray.Engine.OnSignal(new Signal(SignalNames.LEAGUE_CLIENT_OPENED));
            var shown = Services.WaitForEvent(CompanionEvents.NOTIFICATION_SHOWN, WAIT);
            Assert.Contains("train-while-you-queue", shown!.Json);
        }
        finally
        {
            tray.ExitThread();
        }
    }

    [Fact]
    public void C6_CatalogIsWrittenForTheGame_AndAnEditedPreferenceIsPickedUp()
    {
        var tray = new TrayContext(Config());
        try
        {
            var catalog = Read(Path.Combine(DataDirectory, "catalog.json"));
            Assert.Equal(3, catalog.GetProperty("notifications").GetArrayLength());
            var queue = tray.Engine.Rules.Single(rule => rule.Id == "train-while-you-queue");
            Assert.True(tray.Preferences.IsRuleEnabled(queue));

            var changed = false;
            tray.Preferences.Changed += () => changed = true;
            // The game writes PascalCase.
            File.WriteAllText(Path.Combine(DataDirectory, "notification-prefs.json"),
                "{ \"Version\": 1, \"Groups\": { \"league\": false }, \"Rules\": {} }");
            Assert.True(PumpUntil(() => changed));
            Assert.False(tray.Preferences.IsRuleEnabled(queue));
        }
        finally
        {
            tray.ExitThread();
        }
    }

    [Fact]
    public void C7_PlayerContextComesFromPlayerPrefsAndTheTrainingCatalog()
    {
        WritePrefs("Game", (PlayerPrefKeys.LANGUAGE_SUFIX, "es"), (PlayerPrefKeys.REMEMBER, 1), (PlayerPrefKeys.LAST_SELECTED_TRAINING, 3));
        var tray = new TrayContext(Config());
        tray.ExitThread();
        var context = tray.Engine.CaptureContext();
        Assert.True(context.GetBool(ContextKeys.PLAYER_HAS_PLAYED));
        Assert.Equal("es", context.GetString(ContextKeys.PLAYER_LANGUAGE));
        Assert.True(context.GetBool(ContextKeys.PLAYER_REMEMBER_ME));
        Assert.Equal("AIM_BOOSTER", context.GetString(ContextKeys.PLAYER_LAST_TRAINING_KEY));
        Assert.Equal("AIM BOOSTER", context.GetString(ContextKeys.PLAYER_LAST_TRAINING));
    }
}
