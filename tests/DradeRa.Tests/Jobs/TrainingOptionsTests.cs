using Xunit;
using static DradeRa.Tests.HostFlowTests;

namespace DradeRa.Tests.Jobs
{
    /// <summary>The training section's options through the host (--visit options): lane and team, the survival tabs,
    /// the champion choice, the favourite; the routine item's settings and champion buttons for a subscriber.</summary>
    [Collection("Game")]
    public class TrainingOptionsTests
    {
        [Fact]
        public void Options_chosen_on_the_detail_panel_are_played_and_a_subscriber_opens_the_routine_items_popups()
        {
            string data = GameSetUp.TempFolder("g03-host");
            // The operator's copy (billing on a free port) with shorter trainings: AIM_WARM_UP and SKILLSHOOTER 5 s, LH one
            // wave, LH_SURVIVAL one life.
            string operatorFile = HostProcess.OperatorFile(data);
            var setup = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(operatorFile));
            foreach ((string training, string field, int value) in new[] { ("AIM_WARM_UP", "trainingDuration", 5), ("SKILLSHOOTER", "trainingDuration", 5), ("LH", "trainingDuration", 1), ("LH_SURVIVAL", "lives", 1) })
                setup[$"TrainingsUG_Live/26.11.2/Trainings/{training}/Training/1"][field] = value;
            File.WriteAllText(operatorFile, setup.ToString());
            int frame = 0;
            var played = new List<string>();
            string laneAndTeam = null, champion = null;
            bool subscribed = false, settingsPopup = false, championPopup = false;
            float? firstSpeed = null, lastSpeed = null;
            // Once the champion chosen unpaid plays, the test's own call writes the paid subscription the billing webhook
            // would write; the visit's routine step then finds the routine item's buttons shown.
            var run = HostRun.Start(r =>
            {
                if (++frame % 5 != 0) return;
                object current = r.Type("DradeRa", "TrainingConfig").GetMethod("GetCurrentTrainingData").Invoke(null, null);
                string key = current == null ? null : HostRun.Field(HostRun.Field(current, "trainingTitle"), "trainingKey").ToString();
                if (r.Find("ResultsCanvas") != null && !played.Contains(key)) played.Add(key);
                if (key == "LH" && r.Find("LastHitMicrogameManager") is object lh) laneAndTeam = $"{HostRun.Field(lh, "_lane")} {HostRun.Field(lh, "_side")}";
                object player = key == "SKILLSHOOTER" && r.Find("AimMicrogameManager") != null
                    ? r.Type("DradeRa", "MobaTrainingParent").GetMethod("GetChampionPlayer").Invoke(null, null) : null;
                if (player != null && !player.Equals(null)) champion ??= (string)HostRun.Field(HostRun.Field(player, "ChampionDataSo"), "Keyname");
                // SHOOTVIVAL_V2's survival manager raises the champion's attack speed over time.
                object survivor = key == "SHOOTVIVAL_V2_SURVIVAL" ? r.Type("DradeRa", "MobaTrainingParent").GetMethod("GetChampionPlayer").Invoke(null, null) : null;
                if (survivor != null && !survivor.Equals(null))
                {
                    lastSpeed = (float)survivor.GetType().GetMethod("GetAttackSpeed").Invoke(survivor, null);
                    firstSpeed ??= lastSpeed;
                }
                if (subscribed)
                {
                    settingsPopup |= r.Find("TrainingConfigurationPopUp") != null;
                    championPopup |= r.Find("TrainingChampionSelectionPopUp") != null && r.Find("MainBodyManager") != null;
                }
                if (champion == null || subscribed) return;
                string playerKey = (string)r.Type("DradeRa", "PlayerDB").GetField("PLAYER_KEY").GetValue(null);
                r.Type("Firebase", "Firebase.Firestore.FirebaseFirestore").GetMethod("Seed").Invoke(null, new object[] { "UserSubscriptions/" + playerKey,
                    new Dictionary<string, object> { ["subscriptionEnd"] = DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds(), ["source"] = 3L, ["isTrial"] = false } });
                subscribed = true;
            }, "--data", data, "--operator", operatorFile, "--visit", "options");

            Assert.Equal(0, run.ExitCode);
            // LH played with the lane and team picked; the survival tabs played to results, whose board the backend keeps.
            Assert.Equal("Bot Blue", laneAndTeam);
            foreach (string survival in new[] { "LH_SURVIVAL", "SHOOTVIVAL_V2_SURVIVAL", "SKILLSHOOTER_SURVIVAL", "SHOOT_DODGE_SURVIVAL" })
                Assert.Contains(survival, played);
            Assert.True(lastSpeed > firstSpeed, $"SHOOTVIVAL_V2 survival attack speed {firstSpeed} -> {lastSpeed}");
            Assert.Contains("LH_SURVIVAL", File.ReadAllText(Path.Combine(data, "results", "results.json")));
            // SKILLSHOOTER played with the free champion other than Ezreal that the unpaid player picked.
            Assert.Equal("Janna", champion);
            // The favourite heart saved LH to the player's training priorities.
            string priorities = Directory.GetFiles(Path.Combine(data, "firebase"), "TrainingPriorities.json", SearchOption.AllDirectories).Single();
            Assert.Contains("\"LH\"", File.ReadAllText(priorities));
            // The subscriber's routine item opens its settings popup and the champion choice.
            Assert.True(settingsPopup && championPopup, $"routine popups: settings {settingsPopup}, champion {championPopup}");
        }
    }
}
