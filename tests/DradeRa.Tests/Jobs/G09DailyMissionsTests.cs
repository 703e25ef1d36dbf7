// G9 daily missions: the missions panel creates the day's missions for the player, shows one row each, and a finished
// training that is saved moves the training missions forward (row, memory and the stored mission); on a later day the
// unfinished missions are renewed and the finished ones kept.
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G09DailyMissionsTests
    {
        static GameObject MissionRowPrefab() => FrameLoop.BuildAsset(() =>
        {
            var row = new GameObject("MissionRow");
            var item = row.AddComponent<ChallengeItem>();
            Set(item, "_claimedImage", Add<Image>("Claimed", row.transform));
            Set(item, "_descriptionText", Add<Text>("Description", row.transform));
            Set(item, "_progressImage", Add<Image>("Progress", row.transform));
            Set(item, "_progressText", Add<Text>("ProgressText", row.transform));
            Set(item, "_rewardText", Add<Text>("Reward", row.transform));
            Set(item, "_claimGO", new GameObject("Claim"));
            return row;
        });

        static Transform OpenMissionsPanel()
        {
            Transform content = null;
            FrameLoop.Build(() =>
            {
                var panel = Add<ChallengesController>("DailyMissions");
                content = new GameObject("Content").transform;
                Set(panel, "_isAchievement", false);
                Set(panel, "_prefab", MissionRowPrefab());
                Set(panel, "_content", content);
            });
            FrameLoop.Tick(0.02f);
            return content;
        }

        [Fact]
        public void MissionsAreCreatedShownAndMovedByASavedTraining()
        {
            StartSignedIn();
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                var content = OpenMissionsPanel();

                Assert.NotEmpty(PlayerDB.dailyMissions);
                Assert.Equal(PlayerDB.dailyMissions.Count, content.childCount);
                string path = "Challenges/" + PlayerDB.PLAYER_KEY + "/DailyMissions/TRAINING.TRAININGCOMPLETED";
                Assert.Equal(-1L, System.Convert.ToInt64(Doc(path)["claimDays"]));

                var result = new ResultWU0Data { Timestamp = System.DateTimeOffset.Now };
                Assert.True(Wait(PlayerDB.SaveResults(result)));

                var mission = PlayerDB.dailyMissions.Find(m => m.Challenge.key == "TRAINING.TRAININGCOMPLETED");
                Assert.Equal(20, mission.Challenge.progress);
                Assert.Equal(1L, System.Convert.ToInt64(Doc(path)["progressData0"]));
                Assert.Contains(content.GetComponentsInChildren<Text>(), t => t.text == "20%");
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        [Fact]
        public void OnALaterDayUnfinishedMissionsAreRenewedAndFinishedOnesKept()
        {
            StartSignedIn();
            PlayerDB.userData.challengesDate = System.DateTimeOffset.Now.AddDays(-2).AddHours(-1).ToUnixTimeSeconds();
            string missions = "Challenges/" + PlayerDB.PLAYER_KEY + "/DailyMissions/";
            Dictionary<string, object> Mission(bool completed, int progress) => new Dictionary<string, object>
            {
                ["createdDays"] = 0, ["difficulty"] = 1, ["isCompleted"] = completed, ["claimDays"] = -1, ["progressData0"] = progress,
            };
            Wait(Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document(missions + "TRAINING.TRAININGCOMPLETED").SetAsync(Mission(false, 3)));
            Wait(Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document(missions + "TRAINING.WARMUP").SetAsync(Mission(true, 1)));

            Wait(PlayerDB.LoadDailyMissions());

            var renewed = Doc(missions + "TRAINING.TRAININGCOMPLETED");
            Assert.Equal(2L, System.Convert.ToInt64(renewed["createdDays"]));
            Assert.Equal(0L, System.Convert.ToInt64(renewed["progressData0"]));
            Assert.Equal(0L, System.Convert.ToInt64(Doc(missions + "TRAINING.WARMUP")["createdDays"]));
            Assert.Equal(100, PlayerDB.dailyMissions.Find(m => m.Challenge.key == "TRAINING.WARMUP").Challenge.progress);
            Assert.Equal(0, PlayerDB.dailyMissions.Find(m => m.Challenge.key == "TRAINING.TRAININGCOMPLETED").Challenge.progress);

            // After a sign-out, a new account's first day gets its missions too.
            StartSignedIn();
            var rows = OpenMissionsPanel();
            Assert.NotEmpty(PlayerDB.dailyMissions);
            Assert.Equal(PlayerDB.dailyMissions.Count, rows.childCount);
        }
    }
}
