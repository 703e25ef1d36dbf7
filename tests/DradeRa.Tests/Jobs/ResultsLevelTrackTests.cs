using System.Text.RegularExpressions;
using Xunit;
using static DradeRa.Tests.HostFlowTests;

namespace DradeRa.Tests.Jobs
{
    /// <summary>The results screen's level track, and the next or a lower level played from it (the host's
    /// --visit levels, on from the default run's results screen).</summary>
    public class ResultsLevelTrackTests
    {
        [Fact]
        public void The_track_presents_the_unlock_and_the_next_and_a_lower_level_are_played_from_it()
        {
            InDataFolder(data =>
            {
                string output = RunHost("--data", data, "--visit", "levels");
                string[] results = Regex.Split(output, @"\[host\] click (?=PlayNextLevelButton|RetryButton|PlayLowerLevelButton|ExitButton)");
                Assert.Equal(5, results.Length);

                // AIM_WARM_UP level 1 played well: the unlock of level 2, and the next level offered; no forced step
                // without permission 99.
                Assert.Contains("level track: level unlock played (highest unlocked 1 -> 2)", results[0]);
                Assert.Contains("level track: selected 2, highest unlocked 2, best of the highest 0; slots L1 Unlocked, L2 SelectedHighest, L3 Locked", results[0]);
                Assert.Contains("StandardTrainingResultsLevelCallback (UserSelected, 1 in the training list): PlayNextLevelButton, LevelChangedText (COMMON.LEVELED_UP)", results[0]);
                Assert.Contains("selected level 2 -> 2", HostLine(results[0], "Shift+Up (permission 0, can force levels False)"));

                // Level 2 to a middling score unlocks nothing: progress only, and no next level offered.
                Assert.Contains("AIM_WARM_UP level 2 loads (highest unlocked 2)", results[1]);
                Match progress = Regex.Match(results[1], @"progress played \(best of level 2 0 -> (\d+)\)");
                Assert.True(progress.Success && int.Parse(progress.Groups[1].Value) is >= 30 and < 80, "no progress moment: " + progress.Value);
                Assert.DoesNotContain("unlock played", results[1]);
                Assert.Contains("StandardTrainingResultsLevelCallback (UserSelected, 1 in the training list): nothing shown", results[1]);

                // Retried to a low score: the lower level is offered, and loads; its track reads level 2's best from the
                // results backend.
                Assert.Contains("PlayLowerLevelButton, LevelChangedText (COMMON.LEVELLED_DOWN)", results[2]);
                Assert.Contains("AIM_WARM_UP level 1 loads (highest unlocked 2)", results[3]);
                Assert.Contains($"best of the highest {progress.Groups[1].Value} (level 2's best from its board on the results backend)", results[3]);
                Assert.Contains("AIM_WARM_UP kept at level 2, highest unlocked 2", results[4]);
            });
        }
    }
}
