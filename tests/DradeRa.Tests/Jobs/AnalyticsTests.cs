using Xunit;

namespace DradeRa.Tests.Jobs
{
    /// <summary>Analytics as startup and sign-in join it: the services backend, the player's id, consent, and every event's common details.</summary>
    [Collection("Game")]
    public class AnalyticsTests
    {
        [Fact]
        public void Events_reach_the_analytics_service_only_after_initialization_and_consent_with_the_players_details()
        {
            Scene.Fresh();
            var console = new StringWriter();
            TextWriter previous = Console.Out;
            Console.SetOut(console);
            try
            {
                PlayerDB.PLAYER_KEY = "g18-player";
                PlayerDB.userData = new UserData
                {
                    level = 7, permission = 99, language = "en",
                    creationDate = DateTimeOffset.UtcNow.AddDays(-10).ToUnixTimeSeconds()
                };

                // StartupManager: the services backend is initialized, then handed to AnalyticsUg.
                var backend = new UgsAnalyticsBackend();
                backend.InitializeAsync().Wait();
                AnalyticsUg.Initialize(backend);
                AnalyticsUg.SetUserId(PlayerDB.PLAYER_KEY);
                AnalyticsUg.TutorialStart("Intro");                   // before consent: nothing is recorded
                AnalyticsUg.SetConsent(true);                          // LoginHandler.LaunchTool
                AnalyticsUg.TutorialStart("Statistics");
                AnalyticsUg.Flush();

                string log = console.ToString();
                Assert.DoesNotContain("tutorialName=Intro", log);
                string line = log.Split('\n').Single(l => l.Contains("event tutorial_progress"));
                Assert.Contains("(user: g18-player)", line);
                Assert.Contains("tutorialName=Statistics", line);
                Assert.Contains("userLevel=7", line);
                Assert.Contains("userKind=internal", line);
                Assert.Contains("accountAgeDays=10", line);
                Assert.Contains("accountAgeBucket=month1", line);
                Assert.Contains("subscriptionStatus=free", line);
                Assert.Contains("flush: 1 event(s)", log);
            }
            finally
            {
                Console.SetOut(previous);
                AnalyticsUg.SetConsent(false);
                AnalyticsUg.Initialize(null);
                PlayerDB.userData = null;
            }
        }
    }
}
