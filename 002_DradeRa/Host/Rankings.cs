// Part of the host example: the rankings and the result submission. The results backend stand-in
// (stubs/ResultsBackend) runs in-process for the run, with its results in the data folder, and CLOUD_FUNCTIONS_URL points
// the game's submitResult and getLeaderboard calls at it. The results screen holds the ranking parts as its prefab
// would (the filters with their dropdowns, the board with its list, the player's pinned row and the row prefab), and so
// does the TrainingInfo popup. --account NAME registers NAME@example.com with the username NAME instead of the default
// player (a remembered other account is signed out first), so that two runs with one data folder rank two players.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static DradeRaHost.HostAssets;

namespace DradeRaHost
{
    public static class Rankings
    {
        const string FunctionsUrlSetting = "CLOUD_FUNCTIONS_URL";

        /// <summary>Starts the backend stand-in for the run (disposed after it) and takes the --account option.</summary>
        public static IDisposable Start(string data, string account)
        {
            var server = new ResultsBackend.ResultsServer(System.IO.Path.Combine(data, "results"));
            string before = Environment.GetEnvironmentVariable(FunctionsUrlSetting);
            Environment.SetEnvironmentVariable(FunctionsUrlSetting, server.Url);
            Console.WriteLine($"[host] results backend stand-in: {server.Url}");
            if (account != null)
            {
                Flow.Email = account.ToLowerInvariant() + "@example.com";
                Flow.Username = account;
                var auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
                if (auth.CurrentUser != null && auth.CurrentUser.Email != Flow.Email) auth.SignOut();
            }
            return new Stop(() =>
            {
                server.Dispose();
                Environment.SetEnvironmentVariable(FunctionsUrlSetting, before);
            });
        }

        /// <summary>A stand-in's stop at the end of the run (the account's stand-ins use it too).</summary>
        internal sealed class Stop : IDisposable
        {
            readonly Action _stop;
            public Stop(Action stop) => _stop = stop;
            public void Dispose() => _stop();
        }

        public static void DefinePrefabs()
        {
            DefinePrefab("RankingItem", () => Row("RankingItem").gameObject);
            DefinePrefab("DropdownOptionButton", () =>
            {
                var option = Node<DropdownOptionButton>("DropdownOptionButton", null);
                Set(option, "toggle", Node<Toggle>("Toggle", option.transform, typeof(Image)));
                Set(option, "label", Node<LocalizedTMP>("Label", option.transform, typeof(TextMeshProUGUI)));
                return option.gameObject;
            });
            DefinePrefab("TrainingInfoPopUpType", TrainingInfoPopUp);
            Flow.Visits["rankings"] = VisitRankings;
        }

        /// <summary>The results screen's ranking: the board and its filters (the hook in Scenes' ResultsCanvas).</summary>
        public static void AddToResults(TrainingResultsDisplayer shown)
        {
            RankingFilterController filters = Panel(shown.transform);
            shown.rankingDisplayer = filters.rankingDisplayer;
            Set(shown, "_rankingFilters", filters);
        }

        /// <summary>Waits for the results screen's board and prints its rows (the hook in Flow after the results).</summary>
        public static void ShowBoard(ResultsCanvas results) => ShowBoard(results.trainingResultsDisplayer.rankingDisplayer);

        /// <summary>--visit rankings: the header's monthly competition button (the operator's URL) and the TrainingInfo
        /// popup with the board of the default training, opened as a routine's info button opens it.</summary>
        static bool VisitRankings()
        {
            Transform monthly = MainManager.instance.header.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "MonthlyCompetitionButton");
            if (monthly == null) Console.WriteLine("[host] no monthly competition button in the header yet");
            else
            {
                Flow.Click(monthly.gameObject);
                Console.WriteLine($"[host] monthly competition opens {Application.OpenedUrls.LastOrDefault()}");
            }
            TrainingInfoPopUpGenerator.OpenInfoPopUp(new TrainingConfigData(Enum.Parse<TrainingKey>(Flow.DefaultTraining), TrainingSource.WeeklyRoutine));
            Player.Frame();
            if (!(PopupsManager.instance.currentPopup is TrainingInfoPopUp popUp)) return Flow.Fail("no TrainingInfo popup");
            ShowBoard((RankingDisplayer)Get(popUp, "rankingDisplayer"));
            PopupsManager.instance.Close();
            return true;
        }

        static void ShowBoard(RankingDisplayer board)
        {
            Player.Until(() => Get(board, "_page") != null && !(bool)Get(board, "_isLoadingPage"), 30f);
            Console.WriteLine($"[host] ranking board{(Get(board, "_page") is LeaderBoardPage page ? $" {page.board?.boardId}" : "")}:");
            foreach (RankingItem row in board.scrollContent.GetComponentsInChildren<RankingItem>().Append(board.myRanking).Where(r => r.gameObject.activeInHierarchy))
                Console.WriteLine($"[host]   {row.orderTMP.text} {row.usernameTMP.text} {row.scoreTMP.text}" +
                                  (((Image)Get(row, "_highlightedRankingBackground")).enabled ? "   <- highlighted (own row)" : ""));
        }

        // ---------- prefabs ----------

        /// <summary>A board row: position, name, score, champion, highlight and the plates, off until the game sets them.</summary>
        static RankingItem Row(string name, Transform parent = null)
        {
            var row = Node<RankingItem>(name, parent, typeof(CanvasGroup));
            ((RectTransform)row.transform).sizeDelta = new Vector2(600f, 60f);
            Set(row, "_podiumPlate", Node<Image>("Plate", row.transform));
            Set(row, "_podiumAccent", Node<Image>("Accent", row.transform));
            var highlight = Node<Image>("Highlight", row.transform);
            highlight.enabled = false;
            Set(row, "_highlightedRankingBackground", highlight);
            row.orderTMP = Node<TextMeshProUGUI>("Position", row.transform);
            row.iconImage = Node<Image>("Icon", row.transform);
            row.usernameTMP = Node<TextMeshProUGUI>("Username", row.transform);
            row.scoreTMP = Node<TextMeshProUGUI>("Score", row.transform);
            row.championTMP = Node<TextMeshProUGUI>("Champion", row.transform);
            GameObject frame = Node("ChampionFrame", row.transform, typeof(Image));
            Set(row, "_championFrame", frame);
            Set(row, "_championIcon", Node<Image>("ChampionIcon", frame.transform));
            Set(row, "_skeleton", Node<SkeletonPulse>("Skeleton", row.transform, typeof(CanvasGroup)));
            var shine = Node("Shine", row.transform, typeof(Image));
            shine.SetActive(false);
            Set(row, "_podiumShine", (RectTransform)shine.transform);
            return row;
        }

        /// <summary>A board: its header, the list in a scroll view, the player's pinned row under it, Top and Me.</summary>
        static RankingDisplayer Board(Transform parent)
        {
            var board = Node<RankingDisplayer>("Ranking", parent);
            board.scoreTMP = Node<TextMeshProUGUI>("ScoreHeader", board.transform);
            board.typeText = Node("TypeHeader", board.transform, typeof(TextMeshProUGUI));
            board.championText = Node("ChampionHeader", board.transform, typeof(TextMeshProUGUI));
            var scroll = Node<ScrollRect>("Scroll", board.transform);
            scroll.viewport = (RectTransform)Node("Viewport", scroll.transform, typeof(Image)).transform;
            scroll.viewport.sizeDelta = new Vector2(600f, 600f); // ten rows
            board.scrollContent = Node("Content", scroll.viewport, typeof(VerticalLayoutGroup)).transform;
            scroll.content = (RectTransform)board.scrollContent;
            board.rankingItemPrefab = Prefab("RankingItem");
            board.myRanking = Row("MyRanking", board.transform);
            board.myRanking.gameObject.AddComponent<Button>();
            Set(board, "_topButton", Node<Button>("TopButton", board.transform, typeof(Image)));
            Set(board, "_calculatingPosition", Node("CalculatingPosition", board.transform, typeof(TextMeshProUGUI)));
            Set(board, "_climbAnimation", Node<RankingClimbAnimation>("ClimbAnimation", board.transform));
            return board;
        }

        /// <summary>A ranking panel: the filters (the period dropdown: all time, month, week; the champion dropdown) over
        /// their board.</summary>
        public static RankingFilterController Panel(Transform parent)
        {
            var filters = Node<RankingFilterController>("RankingPanel", parent, typeof(CanvasGroup));
            filters.canvasGroup = filters.GetComponent<CanvasGroup>();
            filters.rankingDisplayer = Board(filters.transform);
            var period = Node<RankingPeriodDropdown>("PeriodDropdown", filters.transform);
            Set(period, "headerButton", Node<Button>("Header", period.transform, typeof(Image)));
            Set(period, "headerLabel", Node<LocalizedTMP>("Label", period.transform, typeof(TextMeshProUGUI)));
            GameObject list = Node("List", period.transform);
            Set(period, "listPanel", list);
            Set(period, "content", Node("Content", list.transform).transform);
            Set(period, "itemPrefab", Prefab("DropdownOptionButton").GetComponent<DropdownOptionButton>());
            Set(period, "toggleGroup", Node<ToggleGroup>("Options", list.transform));
            Set(period, "arrow", (RectTransform)Node("Arrow", period.transform, typeof(Image)).transform);
            filters.periodDropdown = period;
            filters.championDropdown = Node<TMP_Dropdown>("ChampionDropdown", filters.transform, typeof(Image));
            return filters;
        }

        /// <summary>The TrainingInfo popup: the training's texts, Train / Premium, and the board of its survival mode.</summary>
        static GameObject TrainingInfoPopUp()
        {
            var popUp = Node<TrainingInfoPopUp>("TrainingInfoPopUpType", null);
            foreach (string text in new[] { "_title", "_infoText", "_buttonText" })
                Set(popUp, text, Node<LocalizedTMP>(text.TrimStart('_'), popUp.transform, typeof(TextMeshProUGUI)));
            var train = Node<Button>("TrainButton", popUp.transform, typeof(Image));
            OnClick(train, popUp.OnStartTaskButton);
            Set(popUp, "_trainButton", train.gameObject);
            var premium = Node<Button>("PremiumButton", popUp.transform, typeof(Image));
            OnClick(premium, popUp.OnPremiumButton);
            Set(popUp, "_premiumButton", premium.gameObject);
            OnClick(Node<Button>("ShowcaseButton", popUp.transform, typeof(Image)), popUp.OnShowcaseButtonClicked);
            Set(popUp, "filterText", Node("FilterText", popUp.transform, typeof(TextMeshProUGUI)));
            RankingFilterController filters = Panel(popUp.transform);
            Set(popUp, "rankingFilter", filters);
            Set(popUp, "rankingDisplayer", filters.rankingDisplayer);
            return popUp.gameObject;
        }
    }
}
