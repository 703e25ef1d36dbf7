using Xunit;
using Ads;
using Firebase.Firestore;
using UnityEngine;

namespace DradeRa.Tests.Jobs
{
    /// <summary>G23: a house banner's time on screen is recorded as an impression and pushed to the store on the configured interval.</summary>
    [Collection("Game")]
    public class G23HouseBannersTests
    {
        [Fact]
        public void A_shown_banners_impression_is_pushed_and_added_to_its_totals()
        {
            Scene.Fresh();
            PlayerDB.PLAYER_KEY = "g23-player";
            string adId = "banner-" + Guid.NewGuid().ToString("N");
            var db = FirebaseFirestore.DefaultInstance;
            db.Collection("AdTracking").Document("FeatureConfig")
                .SetAsync(new Dictionary<string, object> { ["enabled"] = true, ["secondsBetweenPushToFirestore"] = 1 }).Wait();
            Task config = AdTracking.LoadConfiguration();                       // LoginHandler.LaunchTool
            Assert.True(Scene.TickUntil(() => config.IsCompleted));
            Assert.True(AdTracking.Enabled);
            Assert.Equal(1f, AdTracking.SecondsBetweenPushToFirestore);

            GameObject banner = null;
            FrameLoop.Build(() =>
            {
                new GameObject("Saver").AddComponent<AdTrackingSaver>();
                banner = new GameObject("Banner");
                banner.AddComponent<AdElement>().With("_id", adId);
            });
            FrameLoop.Tick(0.1f);
            Thread.Sleep(300);
            banner.SetActive(false);                                            // off screen: the impression ends

            DocumentReference ad = db.Collection("AdTracking").Document(adId);
            Assert.True(Scene.TickUntil(() => ad.GetSnapshotAsync().Result.Exists, 0.25f));
            Dictionary<string, object> totals = ad.GetSnapshotAsync().Result.ToDictionary();
            Assert.Equal(1L, Convert.ToInt64(totals["totalImpressions"]));
            double duration = Convert.ToDouble(totals["totalDuration"]);
            Assert.InRange(duration, 0.25, 10);

            var impression = ad.Collection("Impressions").GetSnapshotAsync().Result.Documents.Single().ToDictionary();
            Assert.Equal("g23-player", impression["userId"]);
            Assert.Equal(false, impression["isPremium"]);
            Assert.Equal(duration, Convert.ToDouble(impression["duration"]), 3);
        }
    }
}
