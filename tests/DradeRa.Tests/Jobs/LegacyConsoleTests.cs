using System.Text.RegularExpressions;
using Xunit;

namespace DradeRa.Tests.Jobs
{
    /// <summary>The designer's other tools in the training scene. An ordinary account gets none; with permission 99,
    /// F2's legacy value console shows a microgame's values and applies an edit that the restarted training reads, Level
    /// debug changes the player's level, which the reload plays, and Generation target loads the documents it edits.</summary>
    [Collection("Game")]
    public class LegacyConsoleTests
    {
        [Fact]
        public void The_legacy_console_level_debug_and_generation_target_open_for_a_granted_account_only()
        {
            string data = Scene.Fresh();
            Assert.Contains("designer tools: closed for permission 0 (F2 opens no tools hub; legacy console in the scene: False); the tools' checks: " +
                            "Legacy value console: No legacy console in this training | Level debug: Dev builds or permission 99 | Generation target (levels 11+): Team accounts only",
                VideoGuidesTests.Host(data, "--visit", "console"));

            string granted = VideoGuidesTests.Host(data, "--grant-permission", "99", "--visit", "console");
            Assert.Contains("legacy console panel \"Enemy Champions Variables\": Spawn Weight 1, Skillshot Offset Area 0, Movement Speed 325, Attack Range Min 70, Attack Range Max 90", granted);
            Assert.Contains("legacy console: Ezreal movementSpeed 325 -> 400; Save interactable False; Apply", granted);
            Assert.Contains("legacy console panel \"Enemy Champions Variables\": Spawn Weight 1, Skillshot Offset Area 0, Movement Speed 400", granted);
            int level = int.Parse(Regex.Match(granted, @"level debug: Level debug \| AIM_WARM_UP: level (\d+)").Groups[1].Value);
            Assert.Contains($"level debug: the reload plays AIM_WARM_UP level {Math.Max(level - 1, 1)} ", granted);
            Assert.Contains($"level debug: the reload plays AIM_WARM_UP level {level} ", granted);
            Assert.Contains("generation target rows (level 10 -> new target): trainingDuration 30 -> , targetsPerSecond 1.9 -> 3.8", granted);
            Assert.Contains("upload disabled: Live Firestore mode; upload enabled False", granted);
        }
    }
}
