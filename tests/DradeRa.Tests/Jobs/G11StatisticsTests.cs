// G11 statistics and profile: the player's skill evaluations are kept in their profile, read again at the next
// sign-in, and the statistics page shows one bar per skill of their role, comparing the current evaluation with the
// first one.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G11StatisticsTests
    {
        static PerformanceSlider BarPrefab() => FrameLoop.BuildAsset(() =>
        {
            var bar = Add<PerformanceSlider>("PerformanceBar");
            var small = Add<Slider>("Small", bar.transform);
            Set(bar, "_titleText", Add<TextMeshProUGUI>("Title", bar.transform));
            Set(bar, "_smallSlider", small);
            Set(bar, "_bigSlider", Add<Slider>("Big", bar.transform));
            Set(bar, "_firstPerformanceBackgroundImage", Add<Image>("First", bar.transform));
            Set(bar, "_variationText", Add<TextMeshProUGUI>("Variation", bar.transform));
            var value = Add<TextMeshProUGUI>("Value", bar.transform).gameObject.AddComponent<SliderValueTextTMP>();
            Set(value, "_sliderToListen", small);
            Set(bar, "_valueTextSliderListener", value);
            return bar;
        });

        [Fact]
        public void EvaluationsAreKeptAndShownAgainstTheFirstOne()
        {
            StartSignedIn();
            G10RoutinesTests.RoutineAssets();
            var performance = PlayerDB.userData.performance;
            performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.Aim, 50));
            performance.FinalizeCurrentEvaluation();
            performance.ResetCurrentPerformance();
            performance.RecordSkillEvaluation(new SkillEvaluation(TrainingSkillV2.Aim, 90));

            Wait(PlayerDB.LoadUserData());
            Wait(PlayerDB.userData.performance.LoadEvaluation());
            Assert.Equal(33, PlayerDB.userData.performance.GetSkillStatisticPercentage(TrainingSkillV2.Aim));

            Transform layout = null;
            FrameLoop.Build(() =>
            {
                var page = Add<StatisticsBarsUIHandler>("Statistics");
                layout = Add<VerticalLayoutGroup>("Bars", page.transform).transform;
                Set(page, "_performanceSliderPrefab", BarPrefab());
                Set(page, "_layoutTransform", layout);
            });
            FrameLoop.Run(2f);

            var bars = layout.GetComponentsInChildren<PerformanceSlider>();
            Assert.Equal(PlayerDB.userData.performance.GetSkillsEvaluated().Count, bars.Length);
            var aim = bars[0].GetComponentsInChildren<TextMeshProUGUI>(true);
            Assert.Equal(LocalizationManager.instance.GetLocalizedValue("COMMON.SKILL_AIM"), aim.Single(t => t.name == "Title").text);
            Assert.Equal("+11%", aim.Single(t => t.name == "Variation").text);
            Assert.Equal(33f, bars[0].GetComponentsInChildren<Slider>(true).Single(s => s.name == "Big").value, 1);
        }
    }
}
