// Subscription, paywall, trial and purchases: the host's main menu, visited as a player would (--visit paywall,shop):
// the footer's premium button opens the free-trial paywall for a trial-eligible player, its plan comparison lists the
// operator's offers, a plan's checkout is opened at the billing stand-in and answers unpaid, so the subscription stays
// invalid and a premium training stays locked; the shop lists the same plans. An expired subscription stays locked too,
// and a failing checkout falls back to the shop's page.
using System.Diagnostics;
using System.Text.RegularExpressions;
using Firebase.Firestore;
using UnityEngine;
using Xunit;
using static DradeRa.Tests.Jobs.GameSetUp;

namespace DradeRa.Tests.Jobs
{
    /// <summary>The host example run as its own process in a data folder of its own, with the operator's setup whose
    /// billing URLs point at a free port of this machine; its output.</summary>
    internal static class HostProcess
    {
        /// <summary>The committed operator setup with the billing functions on a free port (tests run side by side).</summary>
        public static string OperatorFile(string data)
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Directory.CreateDirectory(data);
            string operatorFile = Path.Combine(data, "operator.json");
            File.WriteAllText(operatorFile, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "OperatorSetup.json")).Replace("127.0.0.1:8790", "127.0.0.1:" + port));
            return operatorFile;
        }

        public static string Run(string data, IDictionary<string, string> environment, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", data, "--operator", OperatorFile(data) }.Concat(args))
                start.ArgumentList.Add(arg);
            foreach (var variable in environment) start.Environment[variable.Key] = variable.Value;
            using Process host = Process.Start(start);
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.True(host.ExitCode == 0, "the host failed: " + string.Join("\n", output.Split('\n').Where(l => l.StartsWith("[host]")).TakeLast(15)));
            return output;
        }
    }

    [Collection("Game")]
    public class SubscriptionTests
    {
        [Fact]
        public void ThePaywallOffersTheOperatorsPlansAndACheckoutAnswersUnpaid()
        {
            string data = TempFolder("g12-host");
            string output = HostProcess.Run(data, new Dictionary<string, string>(), "--visit", "paywall,shop,custom");

            Assert.Contains("[host] subscription valid: False, trial-eligible: True", output);
            Assert.Contains("[host] paywall: FreeTrialPopUp", output);
            // The plan comparison and the shop: one row per operator plan, the trial on the plan that has one.
            Assert.Equal(2, Regex.Matches(output, @"\[host\] offer month_1: ").Count);
            Assert.Equal(2, Regex.Matches(output, @"\[host\] offer month_12: 12 .* 5\.99/month, .*71\.88€, best value, .*FREE_TRIAL").Count);
            Assert.Matches(@"\[host\] checkout for month_12: http://127\.0\.0\.1:\d+/pay/cs_", output);
            Assert.Contains("[host] billing answers the checkout: unpaid", output);
            Assert.Contains("[host] after checkout: subscription NoSubscription, valid False", output);
            Assert.Matches(@"\[host\] MOUSE_REACTION after checkout: locked True, training started: False, popup: FreeTrialPopUp", output);
            Assert.Contains("[host] shop: ShopPopUp", output);
            // The custom setups' try of an unpaid player: SHOOTVIVAL_V2's Custom button opens the paywall.
            Assert.Contains("[host] Custom opens the paywall: FreeTrialPopUp", output);
        }

        [Fact]
        public void ExpiredSubscriptionStaysLockedAndAFailingCheckoutFallsBackToTheShop()
        {
            StartSignedIn();
            using var functions = new LocalFunctions();
            functions.Answers["/checkout"] = (500, "{\"error\":\"internal\"}");
            Wait(FirebaseFirestore.DefaultInstance.Document("SoftwareURLs/Stripe").SetAsync(new Dictionary<string, object> { ["checkoutSessionUrl"] = functions.Url + "/checkout" }));
            Wait(SoftwareURLs.LoadSoftwareURLs());
            Wait(FirebaseFirestore.DefaultInstance.Document("UserSubscriptions/" + PlayerDB.PLAYER_KEY).SetAsync(new Dictionary<string, object>
            {
                ["subscriptionEnd"] = DateTimeOffset.UtcNow.AddDays(-1).ToUnixTimeSeconds(),
                ["source"] = (int)SubscriptionHandler.PaymentMethod.Stripe,
                ["isTrial"] = true,
            }));

            Wait(SubscriptionHandler.LoadSubscription());
            Assert.Equal(SubscriptionState.Expired, SubscriptionHandler.SubscriptionState);
            Assert.False(SubscriptionHandler.IsTrialSubscription());
            Assert.False(SubscriptionHandler.HasValidSubscription());

            Wait(BillingService.OpenCheckoutAsync("year"));
            Assert.Equal(SoftwareURLs.GetShopifyCheckoutFallbackUrl(), Application.OpenedUrls.Last());

            // The expired subscription that this test's own call stored ends with it, so later tests start unsubscribed.
            Wait(FirebaseFirestore.DefaultInstance.Document("UserSubscriptions/" + PlayerDB.PLAYER_KEY).DeleteAsync());
            Wait(SubscriptionHandler.LoadSubscription());
            Assert.Equal(SubscriptionState.NoSubscription, SubscriptionHandler.SubscriptionState);
        }
    }
}
