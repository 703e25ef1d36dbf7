// The settings' movement mode and cursor colour, and the training HUD (Host/Controls.cs): WASD with Flash aimed by
// movement, the retry key and a red cursor saved and shown by the next start, a cancelled colour undone; WU0 restarted
// by its button (a cancelled confirmation keeps it running) and by the held retry key, its hit grades counted; a brain
// training's settings panel saving a value that the restart reads, in a custom setup that keeps it.
using System.Text.RegularExpressions;
using Xunit;
using static DradeRa.Tests.HostFlowTests;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class ControlsAndTrainingHudTests
    {
        [Fact]
        public void ControlsAreSavedAndShownAgainAndTheHudRestartsWu0()
        {
            InDataFolder(data =>
            {
                string first = RunHost("--data", data, "--visit", "controls,restart");
                Assert.Equal("[host] controls saved: WASD True, Flash handling Movement, cursor colour Red, retry key Alpha7, automatic attack False, drag scroll False", HostLine(first, "controls saved"));
                Assert.Equal("[host] closed without saving: cursor colour Red", HostLine(first, "closed without saving"));
                Assert.Contains("the training goes on True", HostLine(first, "restart cancelled"));
                foreach (string how in new[] { "the button:", "the button again, without asking (do not remind: 1)", "holding [Alpha7]" })
                    Assert.EndsWith("start kind retry", HostLine(first, "WU0 restarted through " + how));
                Match grades = Regex.Match(HostLine(first, "hit feedback shown"), @"shown: (\d+) grades .* for the HUD's (\d+) hits");
                Assert.True(grades.Success && int.Parse(grades.Groups[1].Value) > 0 && grades.Groups[1].Value == grades.Groups[2].Value, "no grade per hit: " + grades.Value);

                string shown = HostLine(RunHost("--data", data, "--visit", "controls"), "controls shown");
                foreach (string value in new[] { "movement mode WASD (buttons Mouse, WASD selected)", "Flash handling 'Flash towards the movement'", "retry key [Alpha7]", "cursor Red (preview Red)" })
                    Assert.Contains(value, shown);
            });
        }

        [Fact]
        public void ABrainTrainingsSettingsPanelSavesAValueThatItsCustomSetupKeeps()
        {
            string data = GameSetUp.TempFolder("hud-tune");
            bool played = false, subscribed = false;
            bool? saveStateShown = null, resetShown = null;
            // The host's main run, then SHOOTVIVAL_V2's Custom button (--visit custom) launches a setup, whose settings panel
            // (--visit tune) saves a duration of 10 and restarts. Once the training has been played the test's own call
            // writes the paid subscription the billing webhook would write.
            var run = HostRun.Start(r =>
            {
                object hud = r.Find("DradeRa.Runtime.UI.UserCustomSettingsHUD");
                if (hud != null && subscribed)
                {
                    saveStateShown = (bool)HostRun.Field(HostRun.Field(HostRun.Field(hud, "saveDot"), "gameObject"), "activeInHierarchy");
                    resetShown = (bool)HostRun.Field(HostRun.Field(HostRun.Field(hud, "resetButton"), "gameObject"), "activeInHierarchy");
                }
                played |= r.Find("ResultsCanvas") != null;
                if (!played || subscribed || r.Find("MainManager") == null) return;
                string key = (string)r.Type("DradeRa", "PlayerDB").GetField("PLAYER_KEY").GetValue(null);
                r.Type("Firebase", "Firebase.Firestore.FirebaseFirestore").GetMethod("Seed").Invoke(null, new object[] { "UserSubscriptions/" + key,
                    new Dictionary<string, object> { ["subscriptionEnd"] = DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds(), ["source"] = 3L, ["isTrial"] = false } });
                subscribed = true;
            }, "--data", data, "--operator", HostProcess.OperatorFile(data), "--visit", "custom,tune");

            // The visit fails unless the restarted brain and the setup read 10.
            Assert.Equal(0, run.ExitCode);
            // In a custom setup the panel shows the setup's save state, and no reset to the brain's own values.
            Assert.True(saveStateShown == true && resetShown == false, $"save state shown {saveStateShown}, reset shown {resetShown}");
        }
    }
}
