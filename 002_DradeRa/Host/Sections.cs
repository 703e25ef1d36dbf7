// Part of the host example: the header's Tests and Coaching sections and the menu's links. Tests: the TestsBody with
// its TrainingCardFactory, one card per test training (the definitions whose task is Test), each launching its training
// on click; a premium one is locked for an unpaid player. Coaching: a CoachingOfferUI card for the operator's coaching
// offer (Ecommerce/Ecommerce/Products), whose Get opens the checkout at the billing stand-in (answered unpaid). Links:
// refer-a-friend from the header and the main menu, the footer's feedback, bug report and Discord, the header's Project
// All In, each opening the operator's SoftwareURLs address.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.Flow;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Sections
    {
        public static void DefinePrefabs()
        {
            DefinePrefab("TestBody", TestBody);
            DefinePrefab("TestCard", TestCard);
            DefinePrefab("CoachingBody", CoachingBody);
            // The tests' factory finds the section's favourites handler itself (none here).
            LeftEmpty.Add("TrainingCardFactory._favouritesHandler");
            Flow.Visits["tests"] = VisitTests;
            Flow.Visits["coaching"] = VisitCoaching;
            Flow.Visits["links"] = VisitLinks;
        }

        /// <summary>The main menu's refer-a-friend icon (MainManager opens the popup from its list).</summary>
        public static void AddToMainScene(MainManager main) =>
            OnClick(Node<Button>("ReferAFriendIconButton", main.transform, typeof(Image)), main.OnReferAFriendIconPressed);

        // ---------------- prefabs ----------------

        static GameObject TestBody()
        {
            GameObject body = Node("TestBody", null, typeof(TrainingCardFactory), typeof(TestsBody));
            var factory = body.GetComponent<TrainingCardFactory>();
            Set(factory, "_cardPrefab", Prefab("TestCard").GetComponent<TrainingCard>());
            Set(factory, "_trainingCardHolder", (RectTransform)Node("Cards", body.transform).transform);
            var list = ScriptableObject.CreateInstance<TrainingCardsListSO>();
#pragma warning disable CS0618 // the card list the factory reads
            list.KeyToCardList = TrainingDatabase.GetAllTrainings().Where(d => d.Task == TrainingTask.Test)
                .Select(d => new TrainingCardInfo { TrainingKey = d.GetTrainingKey() }).ToArray();
#pragma warning restore CS0618
            Set(factory, "_trainingCardsList", list);
            return body;
        }

        /// <summary>A test's card: its title, its button and, over it, the lock (blank art) that a locked card shows.</summary>
        static GameObject TestCard()
        {
            GameObject card = Node("TestCard", null, typeof(TrainingCard));
            var baseCard = Node<BaseCard>("BaseCard", card.transform);
            baseCard.trainingText = Node<TextMeshProUGUI>("Title", baseCard.transform);
            Set(baseCard, "_cardButton", Node<Button>("CardButton", baseCard.transform, typeof(Image)));
            GameObject padlock = Node("Lock", baseCard.transform, typeof(Image));
            padlock.SetActive(false);
            Set(baseCard, "_blockContent", new List<GameObject> { padlock });
            return card;
        }

        /// <summary>The coaching section: the offer card of the operator's coaching_session with three bullet points.</summary>
        static GameObject CoachingBody()
        {
            GameObject body = Node("CoachingBody", null);
            var offer = Node<CoachingOfferUI>("CoachingOffer", body.transform);
            Transform t = offer.transform;
            Set(offer, "_documentId", "coaching_session");
            Set(offer, "_titleText", Node<TextMeshProUGUI>("Title", t));
            Set(offer, "_priceText", Node<TextMeshProUGUI>("Price", t));
            Set(offer, "_bulletPoints", Enumerable.Range(1, 3).Select(i =>
            {
                var point = Node<CoachingOfferBulletPoint>("Point" + i, t);
                Set(point, "_text", Node<TextMeshProUGUI>("Text", point.transform));
                return point;
            }).ToArray());
            var get = Node<Button>("GetButton", t, typeof(Image));
            Set(offer, "_getButton", get);
            Set(offer, "_buttonCTAText", Node<TextMeshProUGUI>("Label", get.transform));
            GameObject loading = Node("Loading", t);
            loading.SetActive(false);
            Set(offer, "_loadingGameObject", loading);
            return body;
        }

        // ---------------- visits ----------------

        /// <summary>The header's Tests button: the body's cards (its tutorial and notification path on opening), a premium
        /// card locked, a free card clicked and its training played to its results.</summary>
        static bool VisitTests()
        {
            var paths = new List<string>();
            Application.LogCallback log = (message, _, _) => { if (message.StartsWith(">>> Accessed new path: ")) paths.Add(message.Substring(23)); };
            Application.logMessageReceived += log;
            Click(Child(MainManager.instance.header, "TestsButton"));
            Application.logMessageReceived -= log;
            if (!Player.Until(() => Object.FindObjectOfType<TestsBody>() != null, 5f)) return Fail("no tests body");
            Console.WriteLine($"[host] notification paths: {string.Join(", ", paths)}");
            Home.ClickThroughTutorial();
            Console.WriteLine($"[host] tests tutorial done: {TutorialManager.IsTutorialDone(TutorialType.Tests)}");

            TrainingCard[] cards = Object.FindObjectOfType<TestsBody>().GetComponentsInChildren<TrainingCard>();
            bool Locked(TrainingCard c) => ((List<GameObject>)Get(c.GetComponentInChildren<BaseCard>(), "_blockContent"))[0].activeSelf;
            Console.WriteLine($"[host] test cards (subscription valid: {SubscriptionHandler.HasValidSubscription()}): " + string.Join(", ", cards.Select(c =>
                $"{c.training} '{c.GetComponentInChildren<BaseCard>().trainingText.text}'{(c.launchOnClick ? " launches" : "")}" +
                $"{(TrainingStatus.IsTrainingFree(c.training) ? " free" : "")}{(Locked(c) ? " locked" : "")}")));
            TrainingCard locked = cards.FirstOrDefault(Locked);
            if (locked == null) return Fail("no locked test card");
            Console.WriteLine($"[host] {locked.training} shown locked: lock shown, premium colour {locked.CardColor == ColorPalette.GetColor(ColorPaletteSO.ColorCode.Premium)}");
            Click(((Button)Get(locked.GetComponentInChildren<BaseCard>(), "_cardButton")).gameObject);
            Console.WriteLine($"[host] {locked.training} clicked: training started {Player.Until(() => Active("LoadingTrainingScene"), 2f)}");

            TrainingCard free = cards.FirstOrDefault(c => !Locked(c));
            if (free == null) return Fail("no free test card");
            Click(((Button)Get(free.GetComponentInChildren<BaseCard>(), "_cardButton")).gameObject);
            if (!Player.Until(() => Active("LoadingTrainingScene"), 10f)) return Fail(free.training + " did not start");
            if (!Player.Until(() => Object.FindObjectOfType<TrainingSceneLoader>() is TrainingSceneLoader l && (bool)Get(l, "_readyToChange"), 60f))
                return Fail("the training scene did not load");
            Press(KeyCode.Space);
            if (!Player.Until(() => { Play(free.training); return Object.FindObjectOfType<ResultsCanvas>() != null; }, 600f)) return Fail(free.training + " did not end");
            ResultsCanvas results = Object.FindObjectOfType<ResultsCanvas>();
            Player.Wait(2f);
            TrainingResultsDisplayer shown = results.trainingResultsDisplayer;
            Console.WriteLine($"[host] {free.training} from the tests section: results screen {shown.trainingTitleText.text}, " +
                              $"score {((TMP_Text)Get(shown.resultsScoreDisplayer, "_scoreValueText")).text}");
            Player.Until(() => results.exitButton.GetComponent<CanvasGroup>() is not CanvasGroup g || g.interactable, 20f);
            Click(results.exitButton.gameObject);
            return Player.Until(() => Active("MainScene") && MainManager.instance != null, 30f) || Fail("MainScene did not open");
        }

        /// <summary>The header's Coaching button: the operator's offer, and its Get opening the checkout (answered unpaid).</summary>
        static bool VisitCoaching()
        {
            Click(Child(MainManager.instance.header, "CoachingButton"));
            if (!Player.Until(() => Object.FindObjectOfType<CoachingOfferUI>() != null, 5f)) return Fail("no coaching body");
            Player.Frame();
            var offer = Object.FindObjectOfType<CoachingOfferUI>();
            string Text(string field) => ((TMP_Text)Get(offer, field)).text;
            Console.WriteLine($"[host] coaching offer {Get(offer, "_documentId")}: '{Text("_titleText")}', price '{Text("_priceText")}', " +
                              $"button '{Text("_buttonCTAText")}', points: " + string.Join(", ", ((CoachingOfferBulletPoint[])Get(offer, "_bulletPoints"))
                                  .Where(p => p.gameObject.activeSelf).Select(p => $"'{((TMP_Text)Get(p, "_text")).text}'")));
            int opened = Application.OpenedUrls.Count;
            Click(((Button)Get(offer, "_getButton")).gameObject);
            if (!Player.Until(() => Application.OpenedUrls.Count > opened, 20f)) return Fail("no checkout opened");
            string checkout = Application.OpenedUrls.Last();
            var session = Shop.Billing?.Sessions.LastOrDefault(s => checkout.EndsWith(s.id));
            Console.WriteLine($"[host] coaching checkout for {session?.priceKey ?? "?"}: {checkout} (fallback page {SoftwareURLs.GetCoachingLandingPageURL()})");
            Console.WriteLine($"[host] billing answers the coaching checkout: {(session == null ? "no session" : session.paid ? "paid" : "unpaid")}; " +
                              $"subscription valid: {SubscriptionHandler.HasValidSubscription()}");
            return session != null && !session.paid || Fail("no unpaid coaching checkout");
        }

        /// <summary>Refer-a-friend from the header and the main menu, then the footer's and header's links.</summary>
        static bool VisitLinks()
        {
            foreach (GameObject opener in new[] { Child(MainManager.instance.header, "ReferAFriendButton"), Child(MainManager.instance.gameObject, "ReferAFriendIconButton") })
            {
                Click(opener);
                if (!(PopupsManager.instance.currentPopup is ReferAFriendPopUp popUp)) return Fail("no refer-a-friend popup");
                Console.WriteLine($"[host] refer-a-friend popup {popUp.name} from {opener.name}: " +
                                  string.Join(", ", popUp.GetComponentsInChildren<Button>().Select(b => b.name)));
                Click(Child(popUp.gameObject, "ReferButton"));
                Player.Wait(0.5f);
                var read = Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document("SoftwareURLs/ReferAFriend").GetSnapshotAsync();
                Player.Until(() => read.IsCompleted, 10f);
                Console.WriteLine($"[host] refer-a-friend opens {Application.OpenedUrls.Last()}, clicks counted {read.Result.ToDictionary()["totalClicks"]}");
                Click(Child(popUp.gameObject, "CloseButton"));
                Player.Until(() => PopupsManager.instance.currentPopup == null, 5f);
            }
            foreach (GameObject link in new[] { "FeedbackButton", "BugReportButton", "DiscordButton" }.Select(n => Child(MainManager.instance.footer.gameObject, n))
                         .Append(Child(MainManager.instance.header, "ProjectAllInButton")))
            {
                int opened = Application.OpenedUrls.Count;
                Click(link);
                if (Application.OpenedUrls.Count == opened || Application.OpenedUrls.Last() == "") return Fail(link.name + " opened no URL");
                Console.WriteLine($"[host] {link.name} opens {Application.OpenedUrls.Last()}");
            }
            return true;
        }
    }
}
