using System.Diagnostics;
using JalteLio.Companion.Analytics;
using JalteLio.Companion.Context;
using JalteLio.Companion.Localization;
using JalteLio.Companion.Notifications;
using JalteLio.Companion.Processing;
using JalteLio.Companion.Signals;
using Xunit;

namespace JalteLio.Companion.Tests;

/// <summary>The stores, copy, analytics, PlayerPrefs, signal and switch rules the jobs rest on.</summary>
public sealed class ServiceTests : CompanionTest
{
    [Fact]
    public void Localizer_KeepsItsCopy_WhenTheSheetIsThrottledOrFails()
    {
        var localizer = new Localizer(new GoogleSheetSource(Config()));
        Assert.Equal(LocalizationResult.Updated, localizer.RefreshAsync().Result);
        Assert.Equal(LocalizationResult.Unchanged, localizer.RefreshAsync().Result);
        Services.SheetStatus = 429;
        Assert.Equal(LocalizationResult.Throttled, localizer.RefreshAsync().Result);
        Services.SheetStatus = 500;
        Assert.Equal(LocalizationResult.Unavailable, localizer.RefreshAsync().Result);
        Assert.Equal("Un quiz mientras esperas.", localizer.Find("COMPANION.QUEUE_BODY", "ES"));
        Assert.Equal("A quiz while you wait.", localizer.Find("COMPANION.QUEUE_BODY", "fr"));
    }

    [Fact]
    public void Stores_ReadFailSoft()
    {
        var store = new JsonStore<Autostart.StateFile>("probe.json", "probe");
        Assert.Equal(ReadOutcome.Missing, store.Read().Outcome);
        store.WriteText("{ \"ExecutablePath\": \"x\", \"AutostartEnabled\": true }");
        Assert.Equal("x", store.Read().Value!.ExecutablePath);
        store.WriteText("{ not json");
        Assert.Equal(new StoredValue<Autostart.StateFile>(null, ReadOutcome.Failed), store.Read());

        // Corrupt history, switches and cache each start empty rather than stopping the companion.
        foreach (var file in new[] { "state.json", "notification-prefs.json", "localization.json" })
            File.WriteAllText(Path.Combine(DataDirectory, file), "{ not json");
        Assert.Equal(0, NotificationState.Load().SentToday);
        Assert.True(NotificationPreferences.Load().IsGroupEnabled(NotificationGroups.LEAGUE));
        var localizer = new Localizer(new GoogleSheetSource(new CompanionConfig()));
        localizer.LoadCache();
        Assert.Equal(0, localizer.Count);
    }

    [Fact]
    public void Analytics_SendsABlockOncePerRuleAndReasonADay_AndNothingWhenUnconfigured()
    {
        var config = Config();
        config.AnalyticsEnvironment = AnalyticsEnvironments.DEV;
        var prefs = new PlayerPrefsReader(config.PlayerPrefsCompany);
        var reporter = new CompanionAnalyticsReporter(config, new AnalyticsClient(config, AnalyticsIdentity.Load(prefs)));
        var context = new ContextSnapshot(new Dictionary<string, object?>());
        reporter.ReportNotificationBlocked(new NotificationBlocked("rule", "s", BlockReasons.COOLDOWN, context));
        reporter.ReportNotificationBlocked(new NotificationBlocked("rule", "s", BlockReasons.COOLDOWN, context));
        reporter.ReportNotificationBlocked(new NotificationBlocked("rule", "s", BlockReasons.DAILY_LIMIT, context));
        Assert.True(PumpUntil(() => Services.Events.Count == 2));
        Thread.Sleep(300);
        Assert.Equal(2, Services.Events.Count(e => e.Name == CompanionEvents.NOTIFICATION_BLOCKED));

        config.AnalyticsProjectId = "";
        Assert.False(new AnalyticsClient(config, AnalyticsIdentity.Load(prefs)).RecordAsync(CompanionEvents.TEST).Result);
        Assert.Equal(2, Services.Events.Count);
    }

    [Fact]
    public void PlayerPrefs_ReadIntsAsBools_AndABlankPlayerKeyFallsBackToTheUnityId()
    {
        WritePrefs("Game-Dev", (PlayerPrefKeys.REMEMBER, 0), (PlayerPrefKeys.CACHED_PLAYER_KEY, " "), (PlayerPrefKeys.UNITY_ANALYTICS_USER_ID, "unity-1"));
        var prefs = new PlayerPrefsReader(Config().PlayerPrefsCompany);
        Assert.False(prefs.GetBool(PlayerPrefKeys.REMEMBER, true));
        Assert.True(prefs.GetBool("absent", true));
        Assert.Equal("Game-Dev", prefs.Root!.ProductName, ignoreCase: true);
        Assert.Equal(AnalyticsEnvironments.DEV, AnalyticsEnvironments.ForCompanion(null, prefs.Root.ProductName));
        var identity = AnalyticsIdentity.Load(prefs);
        Assert.Equal("unity-1", identity.UserId);
        Assert.True(identity.IsLinked);
    }

    [Fact]
    public void League_FirstPollOnlyLearns_ThenEachChangeRaisesItsSignal()
    {
        var config = Config();
        config.LeagueGameNames = [Process.GetCurrentProcess().ProcessName];
        var league = new LeagueSignalSource(config);
        var raised = new List<string>();
        league.SignalRaised += signal => raised.Add(signal.Name);
        league.Poll();
        Assert.True(league.IsGameRunning);
        config.LeagueGameNames = [];
        league.Poll();
        Assert.Equal([SignalNames.LEAGUE_GAME_ENDED], raised);
        league.Dispose();
    }

    [Fact]
    public void Switches_AGroupOffStopsItsRules_AndARuleTheUserCannotEditIsNeitherListedNorSwitched()
    {
        var fixedRule = new NotificationRule { Id = "fixed", Group = NotificationGroups.SYSTEM, UserEditable = false };
        var queue = new BuiltInRuleSource().GetRules().Single(rule => rule.Id == "train-while-you-queue");
        NotificationCatalogWriter.Write([fixedRule, queue]);
        var catalog = File.ReadAllText(NotificationCatalogWriter.CatalogPath);
        Assert.DoesNotContain("fixed", catalog);

        var preferences = NotificationPreferences.Load();
        preferences.SetRule("fixed", false);
        Assert.True(preferences.IsRuleEnabled(fixedRule));
        preferences.SetGroup(NotificationGroups.SYSTEM, false);
        Assert.False(preferences.IsRuleEnabled(fixedRule));
        Assert.True(preferences.IsRuleEnabled(queue));
    }
}
