// Statistics and profile: the player's skill evaluations are kept in their profile, read again at the next
// sign-in, and the statistics page shows one bar per skill of their role, comparing the current evaluation with the
// first one; the spider shows the current evaluation.
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;
using static DradeRa.Tests.Jobs.GameSetUp;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class StatisticsTests
    {
        [Fact]
        public void EvaluationsAreKeptAndShownAgainstTheFirstOne()
        {
            StartSignedIn();
            RoutinesTests.RoutineAssets();
            var performance = PlayerDB.userData.performance;
            performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.Aim, 50));
            performance.FinalizeCurrentEvaluation();
            performance.ResetCurrentPerformance();
            performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.Aim, 90));

            Wait(PlayerDB.LoadUserData());
            Wait(PlayerDB.userData.performance.LoadEvaluation());
            Assert.Equal(33, PlayerDB.userData.performance.GetSkillStatisticPercentage(TrainingSkillV2.Aim));

            // The host's statistics body (the spider and the bars), as the header's statistics button opens it.
            DradeRaHost.Frame.DefinePrefabs();
            GameObject body = null;
            FrameLoop.Build(() => body = Object.Instantiate(DradeRaHost.HostAssets.Prefab("StatisticsBody")));
            FrameLoop.Run(2f);

            var bars = body.GetComponentsInChildren<PerformanceSlider>();
            Assert.Equal(PlayerDB.userData.performance.GetSkillsEvaluated().Count, bars.Length);
            var aim = bars[0].GetComponentsInChildren<TextMeshProUGUI>(true);
            Assert.Equal(LocalizationManager.instance.GetLocalizedValue("COMMON.SKILL_AIM"), aim.Single(t => t.name == "Title").text);
            Assert.Equal("+11%", aim.Single(t => t.name == "Variation").text);
            Assert.Equal(33f, bars[0].GetComponentsInChildren<Slider>(true).Single(s => s.name == "Big").value, 1);
            Assert.Equal("33%", body.GetComponentsInChildren<BubbleController>()[0].valueTMP.text);
        }

        [Fact]
        public void ProfileChangesAreSavedAndShownOnTheNextStart()
        {
            HostFlowTests.InDataFolder(data =>
            {
                // The host's profile visit picks Gold 2 in the League rank popup and Platinum in the profile's rank picker.
                string first = HostFlowTests.RunHost("--data", data, "--visit", "profile");
                Assert.Equal("[host] profile: League rank shown Gold 2", HostFlowTests.HostLine(first, "profile: League"));
                Assert.Contains("lolRank 4, lolDivision 2, routine rank Platinum", HostFlowTests.HostLine(first, "profile saved"));
                string shown = HostFlowTests.HostLine(HostFlowTests.RunHost("--data", data, "--visit", "profile"), "profile: username");
                Assert.Contains("username Player One, level 1, e-mail player@example.com, rank Platinum", shown);
                Assert.Contains("League rank Gold 2", shown);
                Assert.Contains("unpaid (get premium)", shown);
            });
        }
    }
}
