// G12 subscription, paywall, trial and purchases: the plans and the checkout session come from the billing functions
// named in SoftwareURLs (here a local server on 127.0.0.1); a player eligible for the trial gets the free-trial paywall,
// the checkout page is opened, and nothing is paid: the subscription check stays unpassed and the free-tier items stay
// shown. An expired subscription stays locked too, and a failing checkout falls back to the shop's page.
using Firebase.Firestore;
using UnityEngine;
using Xunit;
using static DradeRa.Tests.Jobs.G08to15Game;

namespace DradeRa.Tests.Jobs
{
    [Collection("Game")]
    public class G12SubscriptionTests
    {
        static FreemiumItemsHandler _footer;

        static GameObject FreeTierBanner()
        {
            GameObject banner = null;
            GameObject Paywall(string name) => FrameLoop.BuildAsset(() => Set(new GameObject(name).AddComponent<PopupParent>(), "_buttons", new UnityEngine.UI.Button[0]).gameObject);
            FrameLoop.Build(() =>
            {
                Cursor();
                Add<UnityEngine.UI.Image>("Background", Add<PopupsManager>("PopUps").transform);
                var paywalls = Add<GetPremiumPopUpGenerator>("Paywalls");
                Set(paywalls, "_getPremiumPopUpPrefab", Paywall("GetPremiumPopUp"));
                Set(paywalls, "_freeTrialPopUpPrefab", Paywall("FreeTrialPopUp"));
                var footer = _footer = Add<FreemiumItemsHandler>("Footer");
                banner = new GameObject("GetPremium");
                Set(footer, "_freemiumGameObjects", new[] { banner });
                Set(footer, "_freemiumObjects", Array.CreateInstance(typeof(FreemiumItemsHandler).GetField("_freemiumObjects", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType.GetElementType(), 0));
            });
            FrameLoop.Tick(0.02f);
            return banner;
        }

        static void BillingAt(LocalFunctions functions)
        {
            Wait(FirebaseFirestore.DefaultInstance.Document("SoftwareURLs/Stripe").SetAsync(new Dictionary<string, object>
            {
                ["subscriptionPlansUrl"] = functions.Url + "/plans",
                ["checkoutSessionUrl"] = functions.Url + "/checkout",
            }));
            Wait(SoftwareURLs.LoadSoftwareURLs());
        }

        [Fact]
        public void CheckoutIsOpenedFromThePlansAndNothingIsPaid()
        {
            StartSignedIn();
            using var functions = new LocalFunctions();
            functions.Answers["/plans"] = (200, "{\"plans\":[{\"priceKey\":\"year\",\"trialDays\":7,\"trialEligible\":true}]}");
            functions.Answers["/checkout"] = (200, "{\"url\":\"" + functions.Url + "/pay/cs_1\"}");
            BillingAt(functions);
            var banner = FreeTierBanner();

            Wait(SubscriptionHandler.LoadSubscription());
            Wait(BillingService.PrefetchPlansAsync());
            Assert.True(BillingService.IsTrialEligibleCached);
            _footer.OpenGetPremiumPopUp();
            Assert.Equal("FreeTrialPopUp", PopupsManager.instance.currentPopup.name);
            Wait(BillingService.OpenCheckoutAsync("year"));

            Assert.Equal(functions.Url + "/pay/cs_1", Application.OpenedUrls.Last());
            var checkout = functions.Asked.Single(a => a.path == "/checkout");
            Assert.Contains("\"priceKey\":\"year\"", checkout.body);
            Assert.StartsWith("Bearer ", checkout.authorization);
            FrameLoop.Tick(0.02f);
            Assert.Equal(SubscriptionState.NoSubscription, SubscriptionHandler.SubscriptionState);
            Assert.False(SubscriptionHandler.IsTrialSubscription());
            Assert.True(banner.activeSelf);
        }

        [Fact]
        public void ExpiredSubscriptionStaysLockedAndAFailingCheckoutFallsBackToTheShop()
        {
            StartSignedIn();
            using var functions = new LocalFunctions();
            functions.Answers["/checkout"] = (500, "{\"error\":\"internal\"}");
            BillingAt(functions);
            Wait(FirebaseFirestore.DefaultInstance.Document("UserSubscriptions/" + PlayerDB.PLAYER_KEY).SetAsync(new Dictionary<string, object>
            {
                ["subscriptionEnd"] = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds(),
                ["source"] = (int)SubscriptionHandler.PaymentMethod.Stripe,
                ["isTrial"] = true,
            }));
            var banner = FreeTierBanner();

            Wait(SubscriptionHandler.LoadSubscription());
            Assert.Equal(SubscriptionState.Expired, SubscriptionHandler.SubscriptionState);
            Assert.False(SubscriptionHandler.IsTrialSubscription());
            Assert.True(banner.activeSelf);

            Wait(BillingService.OpenCheckoutAsync("year"));
            Assert.Equal(SoftwareURLs.GetShopifyCheckoutFallbackUrl(), Application.OpenedUrls.Last());
        }
    }
}
