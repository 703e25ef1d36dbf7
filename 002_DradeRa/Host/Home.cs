// Part of the host example: the home screen (MainManager.Bodies.Main) as its prefab holds it — daily missions, the
// tailored routine panels, the house banners — and the MainScene parts it needs: the tutorials and the
// banners' impression saver. The in-app notifications are a data file (Resources/Notifications.json) naming the
// popup prefab defined here. The visits click the game's own buttons and print what the screen shows.
using System;
using System.Linq;
using Ads;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static DradeRaHost.HostAssets;
using Object = UnityEngine.Object;

namespace DradeRaHost
{
    public static class Home
    {
        public static void DefinePrefabs()
        {
            DefinePrefab("MainBody", MainBody);
            DefinePrefab("ChallengeItem", ChallengeRow);
            DefinePrefab("RoutineListItem", RoutineRow);
            DefinePrefab("TimelineElement", () => Node("TimelineElement", null, typeof(TimelineSliderElement)));
            DefinePrefab("PromotionButton", () =>
            {
                var item = Node<PromotionButtonItem>("PromotionButton", null, typeof(Button), typeof(Image));
                Set(item, "_label", Node<TextMeshProUGUI>("Label", item.transform));
                OnClick(item.GetComponent<Button>(), item.OnClick);
                return item.gameObject;
            });
            // The popup the tutorials' screens open (PopUpsListSO.PopUpType.Tutorial) and the tip that a notification names.
            DefinePrefab("TutorialPopUpType", () => InfoPopUp("TutorialPopUp"));
            DefinePrefab("TrainingTipPopUp", () => InfoPopUp("TrainingTipPopUp", "NOTIFICATION.TRAINING_TIP_HEADER", "NOTIFICATION.TRAINING_TIP_BODY"));

            // The weekly routine's data files, which the game loads through ResourcesFactory.
            foreach (string commitment in new[] { "Low", "Medium", "High" })
                Register("RoutineStructure" + commitment, typeof(DailyRoutineStructure));
            Register("CommitmentToReinforcementDays", typeof(CommitmentToReinforcementDaysSO));

            Flow.Visits["missions"] = VisitMissions;
            Flow.Visits["routine"] = VisitRoutine;
            Flow.Visits["notification"] = VisitNotification;
            Flow.Visits["tutorial"] = VisitTutorial;
            Flow.Visits["banners"] = VisitBanners;
        }

        static void Register(string path, Type type)
        {
            ScriptableObject asset = LoadScriptableObject(type, System.IO.File.ReadAllText(System.IO.Path.Combine(ResourcesFolder, path + ".json")));
            asset.name = path;
            FrameLoop.RegisterResource(path, asset);
        }

        // ---------------- the home body ----------------

        static GameObject MainBody()
        {
            GameObject body = Node("MainBody", null, typeof(MainBodyManager));

            // The daily missions, one row each.
            var missions = Node<ChallengesController>("DailyMissions", body.transform);
            Set(missions, "_isAchievement", false);
            Set(missions, "_prefab", Prefab("ChallengeItem"));
            Set(missions, "_content", Node("Content", missions.transform).transform);

            // The tailored routine: configuration, evaluation and weekly panels, one shown at a time.
            GameObject routine = Node("TailoredRoutine", body.transform);
            GameObject config = ConfigPanel(routine.transform);
            var evaluation = Node<EvaluationRoutineUIHandler>("EvaluationPanel", routine.transform);
            Set(evaluation, "_routineUIPanel", RoutinePanel(evaluation.transform));
            Set(evaluation, "_timelineSlider", Timeline(evaluation.transform, typeof(EvaluationRoutineTimelineSliderInitializer)));
            var weekly = Node<WeeklyRoutineUIHandler>("WeeklyRoutinePanel", routine.transform);
            Set(weekly, "_routineUIPanel", RoutinePanel(weekly.transform));
            Set(Node<WeeklyRoutineScheduleDisplayer>("Schedule", weekly.transform), "_timelineSlider",
                Timeline(weekly.transform, typeof(WeeklyRoutineTimelineSliderInitializer)));
            foreach (GameObject panel in new[] { config, evaluation.gameObject, weekly.gameObject }) panel.SetActive(false);
            // Made after its panels, so that they exist when it wakes.
            var handler = routine.AddComponent<TailoredRoutineUIHandler>();
            Set(handler, "_configPanel", config);
            Set(handler, "_evaluationPanel", evaluation.gameObject);
            Set(handler, "_weeklyRoutinePanel", weekly.gameObject);
            Set(handler, "_evaluateMeButton", Node<Button>("EvaluateMeButton", routine.transform, typeof(Image)));
            Set(handler, "_configurationButtons", new[] { Node<Button>("ConfigurationButton", routine.transform, typeof(Image)) });

            // The house banner and the operator's promotion buttons.
            Set(Node<AdElement>("HouseBanner", body.transform, typeof(Image)), "_id", "home_banner");
            var promotions = Node<PromotionButtonsSpawner>("PromotionButtons", body.transform);
            Set(promotions, "_container", promotions.transform);
            Set(promotions, "_buttonPrefab", Prefab("PromotionButton"));
            return body;
        }

        static GameObject ChallengeRow()
        {
            var row = Node<ChallengeItem>("ChallengeItem", null);
            Set(row, "_claimedImage", Node<Image>("Claimed", row.transform));
            Set(row, "_descriptionText", Node<Text>("Description", row.transform));
            Set(row, "_progressImage", Node<Image>("Progress", row.transform));
            Set(row, "_progressText", Node<Text>("ProgressText", row.transform));
            Set(row, "_rewardText", Node<Text>("Reward", row.transform));
            var claim = Node<Button>("ClaimButton", row.transform, typeof(Image));
            OnClick(claim, row.OnClaimReward);
            Set(row, "_claimGO", claim.gameObject);
            return row.gameObject;
        }

        static GameObject ConfigPanel(Transform parent)
        {
            var panel = Node<WeeklyRoutineConfigPanelUI>("ConfigPanel", parent);
            var commitment = Picker<CommitmentPickerUI>("CommitmentPicker", panel.transform);
            foreach (ERoutineCommitment c in new[] { ERoutineCommitment.Low, ERoutineCommitment.Medium, ERoutineCommitment.High })
                PickerToggle(commitment, c.ToString(), typeof(ERoutineCommitmentClass), o => ((ERoutineCommitmentClass)o).routineCommitment = c, nameof(CommitmentPickerUI.OnToggledCommitment));
            var role = Picker<RolePickerUI>("RolePicker", panel.transform);
            foreach (Role r in Enum.GetValues(typeof(Role)).Cast<Role>().Where(r => r != Role._MAX))
                PickerToggle(role, r.ToString(), typeof(RoleEnumClass), o => ((RoleEnumClass)o).role = r, nameof(RolePickerUI.OnToggledRole));
            // The rank picker stands in a row of its own (the panel hides the row once the rank is known).
            var rank = Picker<RankPickerUI>("RankPicker", Node("RankRow", panel.transform).transform);
            foreach (LeagueRank k in Enum.GetValues(typeof(LeagueRank)).Cast<LeagueRank>().Where(k => k != LeagueRank.Unranked))
                PickerToggle(rank, k.ToString(), typeof(LeagueRankEnumClass), o => ((LeagueRankEnumClass)o).leagueRank = k, nameof(RankPickerUI.OnToggledRank));
            Set(panel, "_commitmentPickerUI", commitment);
            Set(panel, "_rolePickerUI", role);
            Set(panel, "_rankPickerUI", rank);
            var survivals = Node("IncludeSurvivals", panel.transform, typeof(Slider), typeof(SliderToggle)).GetComponent<SliderToggle>();
            Set(panel, "_includeSurvivalsToggle", survivals);
            OnClick(Node<Button>("SaveButton", panel.transform, typeof(Image)), panel.OnSaveRoutineConfig);
            return panel.gameObject;
        }

        static T Picker<T>(string name, Transform parent) where T : BasePickerUI
        {
            var picker = Node<T>(name, parent, typeof(ToggleGroup));
            Set(picker, "_toggleGroup", picker.GetComponent<ToggleGroup>());
            return picker;
        }

        static void PickerToggle(BasePickerUI picker, string name, Type value, Action<Component> setValue, string onToggled)
        {
            GameObject node = Node(name, picker.transform, typeof(Image), typeof(Toggle), value);
            var toggle = node.GetComponent<Toggle>();
            toggle.group = picker.GetComponent<ToggleGroup>();
            setValue(node.GetComponent(value));
            // Each toggle calls its picker with itself, on and off.
            Persist(toggle, picker, onToggled, toggle);
        }

        static RoutineUIPanel RoutinePanel(Transform parent)
        {
            var panel = Node<RoutineUIPanel>("RoutinePanel", parent, typeof(ToggleGroup));
            Set(panel, "_toggleGroup", panel.GetComponent<ToggleGroup>());
            Set(panel, "_routineItemPrefab", Prefab("RoutineListItem"));
            Set(panel, "_layoutTransform", Node("Items", panel.transform).transform);
            Set(panel, "_routineTitle", Node<TextMeshProUGUI>("Title", panel.transform));
            var info = Node<RoutineItemInfoPanel>("ItemInfo", panel.transform);
            Set(info, "_title", Node("Title", info.transform, typeof(TextMeshProUGUI), typeof(LocalizedTMP)).GetComponent<LocalizedTMP>());
            Set(info, "_infoText", Node("Info", info.transform, typeof(TextMeshProUGUI), typeof(LocalizedTMP)).GetComponent<LocalizedTMP>());
            Options.AddToRoutineItem(info);
            Set(panel, "_routineItemInfoPanel", info);
            var next = Node<NextTrainingRoutineUIPanel>("NextTraining", panel.transform);
            Set(next, "_nextTrainingTitle", Node<TextMeshProUGUI>("Title", next.transform));
            var train = Node<Button>("TrainButton", next.transform, typeof(Image));
            Set(next, "_trainButton", train);
            Set(next, "_trainButtonText", Node("Label", train.transform, typeof(TextMeshProUGUI), typeof(LocalizedTMP)).GetComponent<LocalizedTMP>());
            Set(panel, "_nextTrainingPanel", next);
            return panel;
        }

        static GameObject RoutineRow()
        {
            var row = Node<RoutineListItemUI>("RoutineListItem", null, typeof(Toggle), typeof(CanvasGroup), typeof(Image));
            Set(row, "_title", Node<TextMeshProUGUI>("Title", row.transform));
            Set(row, "_trainingModeText", Node<TextMeshProUGUI>("Mode", row.transform));
            Persist(row.GetComponent<Toggle>(), row, nameof(RoutineListItemUI.OnToggleRoutineListItem));
            return row.gameObject;
        }

        static TimelineSlider Timeline(Transform parent, Type initializer)
        {
            var slider = Node<TimelineSlider>("Timeline", parent, initializer);
            slider.wholeNumbers = true;
            Set(slider, "_elementsLayoutParent", Node("Elements", slider.transform).transform);
            Set(slider, "_sliderBackgroundLineTransform", (RectTransform)Node("Line", slider.transform, typeof(Image)).transform);
            var package = ScriptableObject.CreateInstance<TimelineSliderElementsPackage>();
            foreach (string set in new[] { "_freemiumPrefabs", "_premiumPrefabs" })
            {
                var prefabs = new TimelineSliderElementsPrefabs();
                foreach (string field in new[] { "_completedElementsPrefab", "_handleElementPrefab", "_futureElementsPrefab" })
                    Set(prefabs, field, Prefab("TimelineElement"));
                Set(package, set, prefabs);
            }
            Set(slider, "_timelineSliderElementsPackage", package);
            return slider;
        }

        /// <summary>A popup with a header, a body and a close button (the tutorial's screens, the notification's tip).</summary>
        static GameObject InfoPopUp(string name, string headerKey = "", string bodyKey = "")
        {
            var popUp = Node<BuildablePopUp>(name, null, typeof(CanvasGroup));
            Set(popUp, "_headerText", Frame.Localized("Header", popUp.transform, headerKey));
            Set(popUp, "_bodyText", Frame.Localized("Body", popUp.transform, bodyKey));
            var close = Node<Button>("CloseButton", popUp.transform, typeof(Image));
            OnClick(close, popUp.OnClosePopUp);
            Set(popUp, "_buttons", new[] { close });
            return popUp.gameObject;
        }

        // ---------------- MainScene: the tutorials and the banners' saver ----------------

        /// <summary>The tutorial of each header body toggle (in MainManager.Bodies order), then the routine's.</summary>
        static readonly TutorialType[] TutorialOrder =
        {
            TutorialType.Intro, TutorialType.Training, TutorialType.Tests, TutorialType.Statistics, TutorialType.Videoguides,
            TutorialType.Health, TutorialType.Routine_Evaluation, TutorialType.Routine_Generation,
        };

        public static void AddToMainScene(GameObject canvas)
        {
            var manager = Node<TutorialManager>("TutorialManager", canvas.transform);
            manager.tutorials = TutorialOrder.Select(type =>
            {
                var tutorial = ScriptableObject.CreateInstance<Tutorial>();
                tutorial.type = type;
                int screens = type == TutorialType.Intro ? 3 : 1;
                tutorial.screens = Enumerable.Range(1, screens).Select(i => new TutorialInfo
                {
                    headerKey = $"TUTORIAL.{type.ToString().ToUpper()}_HEADER_{i}",
                    bodyKey = $"TUTORIAL.{type.ToString().ToUpper()}_BODY_{i}",
                    skipsOnClick = false,
                }).ToArray();
                // As an asset, its OnEnable runs once its fields are read (it looks up whether its type is done).
                typeof(Tutorial).GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tutorial, null);
                return tutorial;
            }).ToArray();
            // Each body toggle's alert icon, shown while its tutorial hasn't been seen.
            foreach (MenuItemToggle toggle in canvas.GetComponentInChildren<LobbyHeaderController>().bodyToggles)
                Node<AlertIcon>("AlertIcon", toggle.transform, typeof(Image));

            Node<AdTrackingSaver>("AdTrackingSaver", canvas.transform);
        }

        // ---------------- visits ----------------

        static GameObject Header => MainManager.instance.header;

        /// <summary>Opens the home screen from the header; a notification that waits for it (after its trainings) is shown
        /// and closed.</summary>
        static bool OpenHome()
        {
            ClickThroughTutorial();
            Flow.Click(Flow.Child(Header, "HomeButton"));
            if (!Player.Until(() => Object.FindObjectOfType<MainBodyManager>() != null, 5f)) return Flow.Fail("no home screen");
            Player.Frame();
            ClickThroughTutorial();
            foreach (NotificationData n in ResourcesFactory.Get<NotificationsSO>("Notifications").GetNotificationsData())
                if (PopupsManager.instance.currentPopup is PopupParent popUp && popUp.name == n.prefab.name)
                {
                    Console.WriteLine($"[host] notification {n.notificationID} (after {n.numberOfTrainingsToTrigger} trainings, at {n.notificationPath}): " +
                                      $"popup {popUp.name} shown after {TrainingTracker.TotalUserTrainings} trainings: {Shown(popUp, "Header")} / {Shown(popUp, "Body")}");
                    Flow.Click(Flow.Child(popUp.gameObject, "CloseButton"));
                    Player.Frame();
                }
            return true;
        }

        /// <summary>Clicks through the tutorial being shown, one screen at a time (each screen's close button).</summary>
        internal static void ClickThroughTutorial()
        {
            for (int guard = 0; TutorialManager.IsInTutorial() && guard < 20; guard++)
            {
                PopupParent popUp = PopupsManager.instance.currentPopup;
                if (popUp == null) { Player.Frame(); continue; }
                Console.WriteLine($"[host] tutorial popup {popUp.name}: {Shown(popUp, "Header")} / {Shown(popUp, "Body")}");
                Flow.Click(Flow.Child(popUp.gameObject, "CloseButton"));
                Player.Frame();
            }
        }

        static string Shown(Component popUp, string child) => Flow.Child(popUp.gameObject, child).GetComponent<TMP_Text>().text;

        static ChallengeItem[] MissionRows() => Object.FindObjectsOfType<ChallengeItem>().Where(r => r.gameObject.activeInHierarchy).ToArray();

        static bool VisitMissions()
        {
            if (!OpenHome()) return false;
            if (!Player.Until(() => MissionRows().Length > 0, 10f)) return Flow.Fail("no daily missions listed");
            foreach (ChallengeItem row in MissionRows()) Console.WriteLine("[host] mission " + Row(row));
            ChallengeItem done = MissionRows().FirstOrDefault(r => Flow.Child(r.gameObject, "ClaimButton").activeSelf);
            if (done == null) return Flow.Fail("no completed mission to claim");
            int before = PlayerDB.userData.xp;
            Flow.Click(Flow.Child(done.gameObject, "ClaimButton"));
            Player.Wait(0.5f);
            Console.WriteLine($"[host] claimed {Row(done)}: xp {before} -> {PlayerDB.userData.xp}, claim button shown: {Flow.Child(done.gameObject, "ClaimButton").activeSelf}");
            return true;
        }

        static string Row(ChallengeItem row) =>
            $"{((Text)Get(row, "_descriptionText")).text} {((Text)Get(row, "_progressText")).text} {((Text)Get(row, "_rewardText")).text}" +
            (Flow.Child(row.gameObject, "ClaimButton").activeSelf ? " [claim]" : "") + (((Image)Get(row, "_claimedImage")).gameObject.activeSelf ? " [claimed]" : "");

        static bool VisitRoutine()
        {
            if (!OpenHome()) return false;
            var handler = Object.FindObjectOfType<TailoredRoutineUIHandler>();
            Console.WriteLine($"[host] routine status {TailoredRoutineManager.CurrentStatus}, panel shown: {ShownPanel(handler)}");
            if (TailoredRoutineManager.CurrentStatus == TailoredRoutineManager.Status.ConfigurationPending)
            {
                // The configuration: commitment High, role Mid, rank Gold, then Save.
                GameObject config = (GameObject)Get(handler, "_configPanel");
                Flow.Click(Flow.Child(Flow.Child(config, "CommitmentPicker"), "High"));
                Flow.Click(Flow.Child(Flow.Child(config, "RolePicker"), "Mid"));
                Flow.Click(Flow.Child(Flow.Child(config, "RankPicker"), "Gold"));
                Flow.Click(Flow.Child(config, "SaveButton"));
                Player.Wait(0.5f);
                Console.WriteLine($"[host] routine status {TailoredRoutineManager.CurrentStatus}, panel shown: {ShownPanel(handler)}");
            }
            if (TailoredRoutineManager.CurrentStatus == TailoredRoutineManager.Status.EvaluationPending)
            {
                var panel = ((GameObject)Get(handler, "_evaluationPanel")).GetComponentInChildren<RoutineUIPanel>();
                Console.WriteLine($"[host] evaluation routine: {((TMP_Text)Get(panel, "_routineTitle")).text}: " +
                                  string.Join(", ", panel.GetComponentsInChildren<RoutineListItemUI>().Select(r => ((TMP_Text)Get(r, "_title")).text + " " + ((TMP_Text)Get(r, "_trainingModeText")).text)));
                Console.WriteLine($"[host] next training: {((TMP_Text)Get(Get(panel, "_nextTrainingPanel"), "_nextTrainingTitle")).text}");
                // The evaluation starts when its tutorial is first clicked through, later from the next-training button.
                ClickThroughTutorial();
                if (!Flow.Active("LoadingTrainingScene")) Flow.Click(Flow.Child(panel.gameObject, "TrainButton"));
                if (!PlayRoutineTraining()) return false;
                if (!OpenHome()) return false;
                handler = Object.FindObjectOfType<TailoredRoutineUIHandler>();
                panel = ((GameObject)Get(handler, "_evaluationPanel")).GetComponentInChildren<RoutineUIPanel>();
                Console.WriteLine($"[host] routine status {TailoredRoutineManager.CurrentStatus}: {TailoredRoutineManager.EvaluationRoutine.CompletedTasksCount()} of " +
                                  $"{TailoredRoutineManager.EvaluationRoutine.TotalTasksCount()} done, next training: {((TMP_Text)Get(Get(panel, "_nextTrainingPanel"), "_nextTrainingTitle")).text}");
            }
            // Restarting the configuration is for subscribers: an unpaid player's click opens the paywall, and the try ends there.
            Flow.Click(Flow.Child(handler.gameObject, "ConfigurationButton"));
            Player.Wait(0.5f);
            PopupParent shown = PopupsManager.instance.currentPopup;
            Console.WriteLine($"[host] routine configuration button (subscription valid: {SubscriptionHandler.HasValidSubscription()}): popup shown: {(shown != null ? shown.name : "none")}");
            if (shown != null) PopupsManager.instance.Close();
            Player.Frame();
            return true;
        }

        /// <summary>Plays the routine's training that is loading (the evaluation's first, SKILLSHOOTER) to its results and
        /// leaves them for the main menu.</summary>
        static bool PlayRoutineTraining()
        {
            if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f)) return Flow.Fail("the routine's training did not start");
            if (!Player.Until(() => Object.FindObjectOfType<TrainingSceneLoader>() is TrainingSceneLoader l && (bool)Get(l, "_readyToChange"), 60f))
                return Flow.Fail("the training scene did not load");
            TrainingKey key = TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey;
            Console.WriteLine($"[host] routine training {key} ({TrainingConfig.GetCurrentTrainingData().trainingSource})");
            Flow.Press(KeyCode.Space);
            if (!Player.Until(() => { Flow.ShootNearestEnemy(); Player.Frame(); return Object.FindObjectOfType<ResultsCanvas>() != null; }, 600f))
                return Flow.Fail("the routine's training did not end");
            ResultsCanvas results = Object.FindObjectOfType<ResultsCanvas>();
            Player.Wait(2f);
            Console.WriteLine($"[host] results screen: {results.trainingResultsDisplayer.trainingTitleText.text}, score {((TMP_Text)Get(results.trainingResultsDisplayer.resultsScoreDisplayer, "_scoreValueText")).text}");
            if (!Levels.ShowResults(results)) return false;
            Flow.Click(results.exitButton.gameObject);
            return Player.Until(() => Flow.Active("MainScene") && MainManager.instance != null, 30f) || Flow.Fail("MainScene did not open");
        }

        static string ShownPanel(TailoredRoutineUIHandler handler) =>
            new[] { "_configPanel", "_evaluationPanel", "_weeklyRoutinePanel" }.FirstOrDefault(f => ((GameObject)Get(handler, f)).activeSelf) ?? "none";

        static bool VisitNotification()
        {
            // The notification's place is the home screen (OpenHome shows it); it is shown once, and kept in the history.
            if (!OpenHome()) return false;
            foreach (NotificationData n in ResourcesFactory.Get<NotificationsSO>("Notifications").GetNotificationsData())
            {
                var progress = PlayerDB.userData.NotificationHistory.GetNotificationProgress(n.notificationID);
                Console.WriteLine($"[host] notification {n.notificationID}: shown {progress?.timesSpawned ?? 0} times (at {progress?.pathSpawned})");
                if ((progress?.timesSpawned ?? 0) == 0) return Flow.Fail("the notification was not shown");
            }
            return true;
        }

        static bool VisitTutorial()
        {
            if (!OpenHome()) return false;
            Console.WriteLine($"[host] intro tutorial done: {TutorialManager.IsTutorialDone(TutorialType.Intro)}; header alert icons (tutorial not seen): " +
                              string.Join(", ", Header.GetComponent<LobbyHeaderController>().bodyToggles.Select(t => $"{t.name} {(Flow.Child(t.gameObject, "AlertIcon").activeSelf ? "on" : "off")}")));
            GameObject button = Flow.Child(MainManager.instance.gameObject, "TutorialButton");
            Flow.Click(button);
            if (!TutorialManager.IsInTutorial()) return Flow.Fail("the tutorial button opened no tutorial");
            ClickThroughTutorial();
            var saved = Firebase.Firestore.FirebaseFirestore.DefaultInstance.Collection("v3_Tutorials").Document(PlayerDB.PLAYER_KEY).GetSnapshotAsync();
            Player.Until(() => saved.IsCompleted, 5f);
            Console.WriteLine($"[host] v3_Tutorials/{PlayerDB.PLAYER_KEY}: " + (saved.Result.Exists ? string.Join(", ", saved.Result.ToDictionary().Where(p => Enum.IsDefined(typeof(TutorialType), p.Key)).Select(p => $"{p.Key}={p.Value}")) : "none"));
            return true;
        }

        static bool VisitBanners()
        {
            if (!OpenHome()) return false;
            var banner = Object.FindObjectOfType<AdElement>();
            Console.WriteLine($"[host] banner {banner.Id} shown (tracking enabled: {AdTracking.Enabled}, pushed every {AdTracking.SecondsBetweenPushToFirestore} s); " +
                              "promotion buttons: " + string.Join(", ", Object.FindObjectsOfType<PromotionButtonItem>().Select(p => ((TMP_Text)Get(p, "_label")).text)));
            Player.Wait(1f);
            // Leaving the home screen ends the banner's impression; the saver pushes it after the configured seconds.
            Flow.Click(Flow.Child(Header, "TrainingsButton"));
            var ad = Firebase.Firestore.FirebaseFirestore.DefaultInstance.Collection("AdTracking").Document(banner.Id);
            Firebase.Firestore.DocumentSnapshot stored = null;
            Player.Until(() =>
            {
                var get = ad.GetSnapshotAsync();
                Player.Until(() => get.IsCompleted, 1f);
                stored = get.Result;
                return stored.Exists;
            }, AdTracking.SecondsBetweenPushToFirestore + 5f);
            if (stored == null || !stored.Exists) return Flow.Fail("no impressions stored");
            Console.WriteLine($"[host] AdTracking/{banner.Id}: " + string.Join(", ", stored.ToDictionary().Select(p => $"{p.Key}={p.Value}")));
            var impressions = ad.Collection("Impressions").GetSnapshotAsync();
            Player.Until(() => impressions.IsCompleted, 1f);
            foreach (var impression in impressions.Result.Documents)
                Console.WriteLine("[host] impression: " + string.Join(", ", impression.ToDictionary().Select(p => $"{p.Key}={p.Value}")));
            return true;
        }
    }
}
