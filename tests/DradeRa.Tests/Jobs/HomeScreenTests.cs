// The home screen's jobs as the host example reaches them from its start (002_DradeRa/Host/Home.cs): daily missions,
// the tailored routine as far as an unpaid player goes, the notification after a training, the intro tutorial
// (once per account), a house banner's impressions stored. The host runs as its own process on a data folder of its
// own; a second run on the same folder must not show the intro tutorial again.
using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace DradeRa.Tests.Jobs
{
    public class HomeScreenTests
    {
        static readonly Lazy<(string first, string second)> Runs = new Lazy<(string, string)>(() =>
        {
            string data = Path.Combine(Path.GetTempPath(), "dradera-home-test-" + Guid.NewGuid().ToString("N"));
            try
            {
                return (Host(data, "--visit", "missions,routine,notification,tutorial,banners"), Host(data));
            }
            finally
            {
                if (Directory.Exists(data)) Directory.Delete(data, true);
            }
        });

        static string Host(string data, params string[] more)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", data }.Concat(more))
                start.ArgumentList.Add(arg);
            using Process host = Process.Start(start);
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.True(host.ExitCode == 0, output);
            return output;
        }

        [Fact]
        public void a_mission_advanced_by_the_training_is_claimed_for_its_xp()
        {
            Assert.Contains("[host] mission CHALLENGES.TRAINING.TRAININGCOMPLETED 20%", Runs.Value.first);
            Match claimed = Regex.Match(Runs.Value.first, @"claimed CHALLENGES.TRAINING.WARMUP.MIN 100% \+(\d+)xp \[claimed\]: xp (\d+) -> (\d+)");
            Assert.True(claimed.Success, "no mission claimed");
            Assert.Equal(int.Parse(claimed.Groups[2].Value) + int.Parse(claimed.Groups[1].Value), int.Parse(claimed.Groups[3].Value));
        }

        [Fact]
        public void the_configured_routine_plays_its_evaluation_as_far_as_an_unpaid_player_goes()
        {
            Assert.Contains("routine status EvaluationPending, panel shown: _evaluationPanel", Runs.Value.first);
            Assert.Contains("[host] routine training SKILLSHOOTER (EvaluationRoutine)", Runs.Value.first);
            Assert.Contains("routine status EvaluationPending: 1 of 14 done", Runs.Value.first);
            // The paywall is the free-trial one once the billing plans have come (BillingService.IsTrialEligibleCached).
            Assert.Matches(@"routine configuration button \(subscription valid: False\): popup shown: (GetPremiumPopUp|FreeTrialPopUp)", Runs.Value.first);
        }

        [Fact]
        public void the_notification_opens_after_its_training()
        {
            Assert.Contains("popup TrainingTipPopUp shown after 1 trainings", Runs.Value.first);
            Assert.Contains("[host] notification TRAINING_TIP: shown 1 times (at Lobby/Main)", Runs.Value.first);
        }

        [Fact]
        public void the_intro_tutorial_is_shown_once_per_account()
        {
            // The game's analytics event marks each tutorial start.
            const string introShown = "tutorialName=Intro, tutorialPhase=start";
            Assert.Contains(introShown, Runs.Value.first);
            Assert.Matches(@"v3_Tutorials/\w+: Intro=True", Runs.Value.first);
            Assert.DoesNotContain(introShown, Runs.Value.second);
        }

        [Fact]
        public void a_banners_impression_is_stored()
        {
            Assert.Matches(@"AdTracking/home_banner: totalImpressions=\d+, totalDuration=\d", Runs.Value.first);
            Assert.Matches(@"impression: .*userId=\w+, isPremium=False", Runs.Value.first);
        }
    }
}
