// Rankings and leaderboard: two runs of the host example with one data folder, each a new player playing the same
// training; the second run's results screen shows the board that the results backend stand-in answers from both stored
// results, ranked by score, with the second player's own row highlighted. Without a signed-in player the host's ranking
// panel says the board is not available.
using System.Diagnostics;
using System.Text.RegularExpressions;
using DradeRaHost;
using UnityEngine;
using Xunit;
using static DradeRa.Tests.Jobs.GameSetUp;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class RankingsTests
    {
        static string Host(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            using Process host = Process.Start(start);
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.Equal(0, host.ExitCode);
            return output;
        }

        static int Score(string output) => int.Parse(Regex.Match(output, @"results screen: .*, score (\d+),").Groups[1].Value);

        [Fact]
        public void SecondPlayersBoardRanksBothResultsByScore()
        {
            string data = TempFolder("host");
            int first = Score(Host("--training", "WU0", "--data", data));
            string second = Host("--training", "WU0", "--data", data, "--account", "Player2");

            var rows = Regex.Matches(second, @"^\[host\]   (\d+)\. (.+?) (\d+)(   <- highlighted.*)?\r?$", RegexOptions.Multiline)
                .Select(m => (position: m.Groups[1].Value, name: m.Groups[2].Value, score: int.Parse(m.Groups[3].Value), mine: m.Groups[4].Success)).ToList();
            // A tie keeps the earlier result first.
            var expected = new[] { ("Player One", first, false), ("Player2", Score(second), true) }.OrderByDescending(r => r.Item2).ToList();
            Assert.Equal(expected, rows.Select(r => (r.name, r.score, r.mine)));
            Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.position));
        }

        [Fact]
        public void WithoutASignedInPlayerTheBoardIsNotAvailable()
        {
            Start();
            Firebase.Auth.FirebaseAuth.DefaultInstance.SignOut();
            Rankings.DefinePrefabs();
            RankingFilterController panel = null;
            FrameLoop.Build(() => panel = Rankings.Panel(null));
            Wait(panel.Show(new TrainingTitle(), 1));
            var rows = panel.rankingDisplayer.scrollContent.GetComponentsInChildren<RankingItem>();
            Assert.Single(rows);
            Assert.Equal(LocalizationManager.instance.GetLocalizedValue("COMMON.RANKING_NOT_AVAILABLE"), rows[0].usernameTMP.text);
        }
    }
}
