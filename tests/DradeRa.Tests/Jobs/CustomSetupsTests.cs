using Xunit;
using DradeRa;

namespace DradeRa.Tests.Jobs
{
    /// <summary>Custom setups saved to the player's store, edited live in a custom training, flushed at its end, and shared.</summary>
    [Collection("Game")]
    public class CustomSetupsTests
    {
        static T Run<T>(Task<T> task) { Assert.True(Scene.TickUntil(() => task.IsCompleted)); return task.Result; }

        [Fact]
        public void With_a_subscription_the_custom_button_creates_saves_and_launches_a_setup()
        {
            string data = GameSetUp.TempFolder("g21-host");
            bool played = false, subscribed = false, launched = false;
            Task saved = null;
            // The host's main run, then SHOOTVIVAL_V2's Custom button (--visit custom). Once the training has been played the
            // test's own call writes the paid subscription the billing webhook would write.
            var run = HostFlowTests.HostRun.Start(r =>
            {
                played |= r.Find("ResultsCanvas") != null;
                launched |= subscribed && r.Find("LoadingTrainingManager") != null;
                if (launched && saved == null) saved = (Task)r.Type("DradeRa", "CustomDB").GetMethod("GetSaveStates").Invoke(null, new object[] { "SHOOTVIVAL_V2" });
                if (!played || subscribed || r.Find("MainManager") == null) return;
                string key = (string)r.Type("DradeRa", "PlayerDB").GetField("PLAYER_KEY").GetValue(null);
                r.Type("Firebase", "Firebase.Firestore.FirebaseFirestore").GetMethod("Seed").Invoke(null, new object[] { "UserSubscriptions/" + key,
                    new Dictionary<string, object> { ["subscriptionEnd"] = DateTimeOffset.UtcNow.AddDays(30).ToUnixTimeSeconds(), ["source"] = 3L, ["isTrial"] = false } });
                subscribed = true;
            }, "--data", data, "--operator", HostProcess.OperatorFile(data), "--visit", "custom");

            Assert.Equal(0, run.ExitCode);
            Assert.True(launched, "the setup was not launched");
            // The training launched is the saved setup, found in the player's store.
            object current = run.Type("DradeRa", "TrainingConfig").GetMethod("GetCurrentTrainingData").Invoke(null, null);
            Assert.Equal("Custom", HostFlowTests.HostRun.Field(current, "trainingSource").ToString());
            Assert.True(saved.IsCompleted, "the saved list was not read");
            object setup = Assert.Single(((System.Collections.IEnumerable)saved.GetType().GetProperty("Result").GetValue(saved)).Cast<object>());
            Assert.Equal(("My setup", HostFlowTests.HostRun.Field(current, "customSaveStateId")), (HostFlowTests.HostRun.Field(setup, "name"), HostFlowTests.HostRun.Field(setup, "id")));
        }

        [Fact]
        public void A_setup_is_saved_edited_in_training_flushed_and_published_through_the_players_store()
        {
            Scene.Fresh();
            PlayerDB.PLAYER_KEY = "g21-" + Guid.NewGuid().ToString("N");
            PlayerDB.userData = new UserData { username = "Maker" };
            try
            {
                // LoginHandler.LaunchTool joins the Firestore backends.
                CustomDB.UseBackend(FirestoreCustomSaveStateBackend.Personal());
                CustomDB.UseCommunityBackend(FirestoreCustomSaveStateBackend.Community());

                var overrides = new List<ValueOverride> { new ValueOverride { moduleIndex = 2, fieldName = "speed", mode = ValueOverride.Mode.Constant, constantValue = "4.5" } };
                CustomSaveState saved = Run(CustomDB.CreateSaveState("AIM_WARMUP", "Fast", overrides, null, TaskModes.SURVIVAL));

                // In the custom training the HUD edits the values and marks the setup; the results screen flushes it.
                overrides[0].constantValue = "6";
                CustomSaveSession.MarkDirty(saved.id, overrides, null);
                CustomSaveSession.Push();
                Assert.False(CustomSaveSession.HasPending);

                // A later session reads the player's store afresh.
                var nextSession = FirestoreCustomSaveStateBackend.Personal();
                Assert.True(Scene.TickUntil(() => Run(nextSession.Get(saved.id))?.GetOverrides().FirstOrDefault()?.constantValue == "6"));
                CustomSaveState stored = Run(nextSession.Get(saved.id));
                Assert.Equal(("Fast", "AIM_WARMUP", TaskModes.SURVIVAL), (stored.name, stored.trainingKey, stored.taskMode));
                Assert.Equal("2_speed", stored.GetOverrides().Single().UniqueKey);
                Assert.Single(Run(nextSession.GetAll("AIM_WARMUP")));
                Assert.Empty(Run(nextSession.GetAll("OTHER")));

                // Publishing copies it to the community under the author's name; deleting the original leaves the copy.
                CustomSaveState shared = Run(CustomDB.PublishToCommunity(stored));
                Run(Task.Run(async () => { await CustomDB.DeleteSaveState(saved.id); return true; }));
                Assert.Null(Run(FirestoreCustomSaveStateBackend.Personal().Get(saved.id)));
                CustomSaveState community = Run(FirestoreCustomSaveStateBackend.Community().Get(shared.id));
                Assert.Equal(("Maker", "6"), (community.authorName, community.GetOverrides().Single().constantValue));
            }
            finally
            {
                PlayerDB.userData = null;
            }
        }
    }
}
