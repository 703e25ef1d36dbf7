using Xunit;
using Companion;
using Newtonsoft.Json.Linq;

namespace DradeRa.Tests.Jobs
{
    /// <summary>The game (the Windows player) reads the files the companion writes in its data folder: the settings'
    /// notifications tab lists the companion's catalog and writes the preferences the companion reads.</summary>
    [Collection("Game")]
    public class CompanionTests
    {
        static string CompanionFolder(string dir)
        {
            // LocalApplicationData is $XDG_DATA_HOME here; the companion's folder lies under it.
            string xdg = Path.Combine(dir, "xdg");
            Directory.CreateDirectory(xdg);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdg);
            string folder = Path.Combine(xdg, "JalteLio", "Companion");
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void The_notifications_tab_lists_the_companions_catalog_and_writes_the_preferences_it_reads()
        {
            string dir = Scene.Fresh();
            string folder = CompanionFolder(dir);
            // catalog.json as the companion's NotificationCatalogWriter writes it (camelCase), companion.json as it leaves it.
            File.WriteAllText(Path.Combine(folder, "catalog.json"), @"{ ""version"": 1, ""companionVersion"": ""1.0.0.0"",
  ""groups"": [ { ""id"": ""routine"", ""order"": 1, ""titleKey"": ""T.GROUP_ROUTINE"", ""descriptionKey"": ""D"" },
                { ""id"": ""league"", ""order"": 0, ""titleKey"": ""T.GROUP_LEAGUE"", ""descriptionKey"": ""D"" } ],
  ""notifications"": [ { ""id"": ""daily.routine"", ""group"": ""routine"", ""titleKey"": ""T.DAILY"", ""descriptionKey"": ""D"", ""defaultEnabled"": true },
                       { ""id"": ""league.closed"", ""group"": ""league"", ""titleKey"": ""T.CLOSED"", ""descriptionKey"": ""D"", ""defaultEnabled"": true },
                       { ""id"": ""misc"", ""group"": """", ""titleKey"": ""T.MISC"", ""descriptionKey"": ""D"", ""defaultEnabled"": true } ] }");
            string exe = Path.Combine(dir, "JalteLioCompanion.exe");
            File.WriteAllText(exe, "");
            File.WriteAllText(Path.Combine(folder, "companion.json"), new JObject { ["version"] = 1, ["executablePath"] = exe, ["autostartEnabled"] = false }.ToString());

            string output = HostProcess.Run(Path.Combine(dir, "host"), new Dictionary<string, string> { ["XDG_DATA_HOME"] = Path.Combine(dir, "xdg") },
                "--visit", "companion");

            Assert.Contains("[host] platform WindowsPlayer", output);
            // The autostart row and the ungrouped entry, then each group in order with its switch first.
            string rows = string.Join("\n", output.Split('\n').Where(l => l.StartsWith("[host] section") || l.StartsWith("[host] row") || l.StartsWith("[host]   row")));
            Assert.Equal(string.Join("\n", "[host] row POPUP.SETTINGS_NOTIFICATIONS_AUTOSTART: off",
                "[host] section T.GROUP_LEAGUE", "[host]   row POPUP.SETTINGS_NOTIFICATIONS_ALL: on", "[host]   row T.CLOSED: on",
                "[host] section T.GROUP_ROUTINE", "[host]   row POPUP.SETTINGS_NOTIFICATIONS_ALL: on", "[host]   row T.DAILY: on", "[host] row T.MISC: on"), rows.Replace("\r", ""));
            // The league notification switched off: the preferences file the companion watches says so.
            JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(folder, "notification-prefs.json")));
            Assert.Equal(1, (int)prefs["Version"]);
            Assert.False((bool)prefs["Rules"]["league.closed"]);
        }

        [Fact]
        public void An_unreadable_catalog_shows_the_empty_state_not_the_cached_copy()
        {
            string dir = Scene.Fresh();
            string folder = CompanionFolder(dir);
            string good = @"{ ""groups"": [], ""notifications"": [ { ""id"": ""a"", ""group"": """", ""titleKey"": ""K"" } ] }";
            File.WriteAllText(Path.Combine(folder, "catalog.json"), good);
            Assert.NotNull(CompanionNotificationCatalog.Load());              // read, and cached for the game
            File.Delete(Path.Combine(folder, "catalog.json"));
            Assert.Single(CompanionNotificationCatalog.Load().Ungrouped());   // no companion catalog: the cached copy
            File.WriteAllText(Path.Combine(folder, "catalog.json"), "{ broken");
            Assert.Null(CompanionNotificationCatalog.Load());
            // No executable: no autostart state, and nothing is launched.
            File.WriteAllText(Path.Combine(folder, "companion.json"), @"{ ""executablePath"": """ + Path.Combine(dir, "gone.exe") + @""", ""autostartEnabled"": true }");
            Assert.False(CompanionAutostart.TryGetState(out _, out _));
            Assert.False(CompanionAutostart.RequestEnabled(true));
        }
    }
}
