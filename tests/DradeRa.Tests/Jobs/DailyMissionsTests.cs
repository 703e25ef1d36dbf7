// Daily missions: the home screen lists the day's missions and a training advances them (HomeScreenTests); on a later
// day the unfinished missions are renewed and the finished ones kept.
using Xunit;
using static DradeRa.Tests.Jobs.GameSetUp;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class DailyMissionsTests
    {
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
        }
    }
}
