using Xunit;
using Companion;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DradeRa.Tests.Jobs
{
    /// <summary>G16: the game's companion switches screen over the files the companion writes in its data folder.</summary>
    [Collection("Game")]
    public class G16CompanionTests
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

        static NotificationOptionRow OptionTemplate(Transform parent)
        {
            var go = new GameObject("Option", typeof(RectTransform));
            go.transform.SetParent(parent);
            var label = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
            label.transform.SetParent(go.transform);
            var toggle = go.AddComponent<Toggle>();
            return go.AddComponent<NotificationOptionRow>().With("_label", label.AddComponent<LocalizedTMP>()).With("_toggle", toggle);
        }

        static NotificationSettingsPanel Panel(out RectTransform layout)
        {
            NotificationSettingsPanel panel = null;
            RectTransform built = null;
            FrameLoop.Build(() =>
            {
                var root = new GameObject("NotificationSettings", typeof(RectTransform));
                root.SetActive(false);
                built = new GameObject("Layout", typeof(RectTransform)).GetComponent<RectTransform>();
                built.SetParent(root.transform);
                var section = new GameObject("Section", typeof(RectTransform));
                section.transform.SetParent(root.transform);
                var sectionRow = section.AddComponent<NotificationSectionRow>().With("_foldout", section.AddComponent<Toggle>());
                var body = new GameObject("Body", typeof(RectTransform)).GetComponent<RectTransform>();
                body.SetParent(root.transform);
                panel = root.AddComponent<NotificationSettingsPanel>()
                    .With("_sectionTemplate", sectionRow).With("_sectionBodyTemplate", body)
                    .With("_optionTemplate", OptionTemplate(root.transform)).With("_layout", built);
            });
            layout = built;
            return panel;
        }

        static string Key(NotificationOptionRow row) => row.GetComponentInChildren<LocalizedTMP>(true).key;

        [Fact]
        public void Switches_screen_reads_the_companions_catalog_and_writes_preferences_and_autostart_it_reads()
        {
            string dir = Scene.Fresh();
            string folder = CompanionFolder(dir);

            // catalog.json as the companion's NotificationCatalogWriter writes it (camelCase).
            File.WriteAllText(Path.Combine(folder, "catalog.json"), @"{ ""version"": 1, ""companionVersion"": ""1.0.0.0"",
  ""groups"": [ { ""id"": ""routine"", ""order"": 1, ""titleKey"": ""T.GROUP_ROUTINE"", ""descriptionKey"": ""D"" },
                { ""id"": ""league"", ""order"": 0, ""titleKey"": ""T.GROUP_LEAGUE"", ""descriptionKey"": ""D"" } ],
  ""notifications"": [ { ""id"": ""daily.routine"", ""group"": ""routine"", ""titleKey"": ""T.DAILY"", ""descriptionKey"": ""D"", ""defaultEnabled"": true },
                       { ""id"": ""league.closed"", ""group"": ""league"", ""titleKey"": ""T.CLOSED"", ""descriptionKey"": ""D"", ""defaultEnabled"": true },
                       { ""id"": ""misc"", ""group"": """", ""titleKey"": ""T.MISC"", ""descriptionKey"": ""D"", ""defaultEnabled"": true } ] }");
            // notification-prefs.json as the companion writes it: the league group is off.
            File.WriteAllText(Path.Combine(folder, "notification-prefs.json"), @"{ ""version"": 1, ""groups"": { ""league"": false }, ""rules"": {} }");
            // companion.json names the companion's executable: a script that does what --enable/--disable-autostart do to that file.
            string exe = Path.Combine(dir, "companion.sh");
            File.WriteAllText(exe, "#!/bin/sh\non=false; [ \"$1\" = \"--enable-autostart\" ] && on=true\n" +
                "printf '{\"version\":1,\"companionVersion\":\"1.0\",\"executablePath\":\"%s\",\"autostartEnabled\":%s}' \"$0\" \"$on\" > \"" + Path.Combine(folder, "companion.json") + "\"\n");
            File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            File.WriteAllText(Path.Combine(folder, "companion.json"), new JObject { ["version"] = 1, ["executablePath"] = exe, ["autostartEnabled"] = false }.ToString());

            NotificationSettingsPanel panel = Panel(out RectTransform layout);
            panel.gameObject.SetActive(true);
            FrameLoop.Tick(0.02f);

            // The autostart row and the ungrouped entry sit in the layout; each group has a body with its switch first.
            var top = layout.GetComponentsInChildren<NotificationOptionRow>(true).Where(r => r.transform.parent == layout).ToList();
            Assert.Equal(new[] { "POPUP.SETTINGS_NOTIFICATIONS_AUTOSTART", "T.MISC" }, top.Select(Key));
            var bodies = layout.GetComponentsInChildren<NotificationSectionRow>(true).Select(s => (GameObject)s.Get("_body")).ToList();
            Assert.Equal(2, bodies.Count);
            var league = bodies[0].GetComponentsInChildren<NotificationOptionRow>(true);
            Assert.Equal("T.CLOSED", Key(league[1]));
            Assert.False(league[0].GetComponent<Toggle>().isOn);          // the group switch the companion left off
            Assert.True(bodies[0].activeSelf);                           // a muted group opens
            Assert.False(top[0].GetComponent<Toggle>().isOn);             // autostart as companion.json says

            // The player turns the league group on and the daily routine off: the companion reads the file it shares.
            league[0].GetComponent<Toggle>().isOn = true;
            bodies[1].GetComponentsInChildren<NotificationOptionRow>(true)[1].GetComponent<Toggle>().isOn = false;
            JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(folder, "notification-prefs.json")));
            Assert.Equal(1, (int)prefs["Version"]);
            Assert.Empty((JObject)prefs["Groups"]);
            Assert.False((bool)prefs["Rules"]["daily.routine"]);

            // Autostart on: the companion is launched with --enable-autostart, and the row stays on once companion.json says so.
            top[0].GetComponent<Toggle>().isOn = true;
            Assert.True(Scene.TickUntil(() => CompanionAutostart.IsEnabled(), 0.01f));
            FrameLoop.Run(4f, 0.25f);
            Assert.True(top[0].GetComponent<Toggle>().isOn);
            Assert.Equal(exe, CompanionState.Load().ExecutablePath);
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
