// Part of the host example: the video guides body, replay capture in the training scene and its save button on
// the results screen, the designer tools a permission-99 account gets (the F2 tools hub and the training
// designer console; the main menu's F9+F11 debug panels), their scripted visits, and the operator options that
// link the registered account to a content creator and grant it a permission (as an operator would in the database
// console; never a default).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DebugTools.ToolsHub;
using DradeRa.Runtime;
using TMPro;
using Unity.VideoHelper;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using YoutubePlayer;
using static DradeRaHost.HostAssets;
using static UnityEngine.UIElements.UQueryExtensions;
using Object = UnityEngine.Object;

namespace DradeRaHost
{
    public static class Tools
    {
        /// <summary>The capture settings asset: the training scene's VideoCapture and the results screen's record switch
        /// (ShouldRecordSlider) share it.</summary>
        static VideoCaptureSettings _captureSettings;

        static VideoCaptureSettings CaptureSettings
        {
            get
            {
                if (_captureSettings != null) return _captureSettings;
                // Saved with recording off: the player's record setting turns it on.
                _captureSettings = ScriptableObject.CreateInstance<VideoCaptureSettings>();
                _captureSettings.captureOnStart = false;
                return _captureSettings;
            }
        }

        // ---------- operator options ----------

        /// <summary>--grant-permission N and --content-creator NAME: the operator's edits of the remembered account's
        /// profile (v3_Users) and subscription (UserSubscriptions) documents, before the game starts.</summary>
        public static void Operator(string permission, string creator)
        {
            if (permission == null && creator == null) return;
            Firebase.Auth.FirebaseUser user = Firebase.Auth.FirebaseAuth.DefaultInstance.CurrentUser;
            if (user == null)
            {
                Console.WriteLine("[host] operator: no registered account in this data folder yet (run once to register)");
                return;
            }
            if (permission != null)
            {
                Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document("v3_Users/" + user.UserId)
                    .UpdateAsync(new Dictionary<string, object> { ["permission"] = long.Parse(permission) }).Wait();
                Console.WriteLine($"[host] operator: granted permission {permission} to {user.Email}");
            }
            if (creator != null)
            {
                Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document("UserSubscriptions/" + user.UserId)
                    .SetAsync(new Dictionary<string, object> { ["contentCreator"] = creator }, Firebase.Firestore.SetOptions.MergeAll).Wait();
                Console.WriteLine($"[host] operator: {user.Email} follows content creator {creator}");
            }
        }

        // ---------- prefabs and scene parts ----------

        public static void DefinePrefabs()
        {
            DefinePrefab("VideoguidesBody", VideoguidesBody);
            DefinePrefab("TitleTipItemToggle", () =>
            {
                var card = Node<TitleTipItemToggle>("TitleTipItemToggle", null, typeof(Toggle), typeof(Image));
                card.labelText = Node<TextMeshProUGUI>("Label", card.transform);
                card.thumbnail = Node<RawImage>("Thumbnail", card.transform);
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(card.GetComponent<Toggle>().onValueChanged, card.ShowVideo);
                return card.gameObject;
            });
            DefinePrefab("VideoFilterToggle", () => FilterToggle("VideoFilterToggle", null).gameObject);
            DefinePrefab("VideoFilterSeparator", () => Node("VideoFilterSeparator", null, typeof(Image)));
            // The replay encoder that the code starts from StreamingAssets/FFmpeg: this machine's ffmpeg, where there is one.
            string ffmpeg = Path.Combine(Application.streamingAssetsPath, "FFmpeg", "ffmpeg.exe");
            string found = (Environment.GetEnvironmentVariable("PATH") ?? "").Split(':').Select(d => Path.Combine(d, "ffmpeg")).FirstOrDefault(File.Exists);
            if (found != null && !File.Exists(ffmpeg))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ffmpeg));
                File.CreateSymbolicLink(ffmpeg, found);
            }
            // The console's brains for editor testing: the scene leaves them empty, so that it edits the running training's.
            LeftEmpty.UnionWith(new[] { "TrainingDesignerConsole.brainOverride", "TrainingDesignerConsole.survivalBrainOverride" });
            Flow.Visits["videoguides"] = VisitVideoguides;
            Flow.Visits["record"] = VisitRecord;
            Flow.Visits["designer"] = VisitDesigner;
            Flow.Visits["debug"] = VisitDebug;
        }

        static VideoFilterToggle FilterToggle(string name, Transform parent)
        {
            var filter = Node<VideoFilterToggle>(name, parent, typeof(Toggle), typeof(Image));
            Node("Label", filter.transform, typeof(TextMeshProUGUI), typeof(AutoSizeParentUI));
            return filter;
        }

        static GameObject VideoguidesBody()
        {
            var body = Node<VideoGuidesBodyManager>("VideoguidesBody", null);
            Transform search = Node("SearchPanel", body.transform).transform;
            Set(body, "videoSearchPanel", (RectTransform)search);
            body.tipsScroll = Node<ScrollRect>("TipsScroll", search);
            body.tipsToggleGroup = Node<ToggleGroup>("Tips", body.tipsScroll.transform);
            body.tipPrefab = Prefab("TitleTipItemToggle");
            var filters = (RectTransform)Node("Filters", search).transform;
            Set(body, "filterPanel", filters);
            body.filterTogglePrefab = Prefab("VideoFilterToggle");
            body.filterSeparatorPrefab = Prefab("VideoFilterSeparator");
            // The first filter shows every section (its call takes the filter as argument, which the stand-in's persistent
            // calls don't hold: it is left unwired).
            FilterToggle("AllFilter", filters);

            // The chosen tip: its title, description and video.
            Transform panel = Node("VideoPanel", body.transform).transform;
            Set(body, "videoPanel", (RectTransform)panel);
            body.tipInfoContent = Node("TipInfo", panel);
            body.tipTitleText = Node<TextMeshProUGUI>("Title", body.tipInfoContent.transform);
            body.tipDescriptionText = Node<TextMeshProUGUI>("Description", body.tipInfoContent.transform);
            UnityEditor.Events.UnityEventTools.AddPersistentListener(Node<Button>("BackButton", panel, typeof(Image)).onClick, body.HideTip);
            var player = Node<VideoguideYoutubePlayer>("YoutubePlayer", panel, typeof(VideoPlayer), typeof(VideoController), typeof(InvidiousPlayer), typeof(VideoPresenter));
            player.videoController = player.GetComponent<VideoController>();
            player.youtubePlayer = player.GetComponent<InvidiousPlayer>();
            player.videoPresenter = player.GetComponent<VideoPresenter>();
            player.videoPresenter.LoadingIndicator = (RectTransform)Node("Loading", player.transform).transform;
            player.videoPresenter.Screen = (RectTransform)Node("Screen", player.transform, typeof(RawImage)).transform;
            player.videoPresenter.NormalFullscreen = Node<Image>("FullscreenToggle", player.transform);
            player.thumbnail = Node<RawImage>("Thumbnail", player.transform);
            // The play mark over the thumbnail, shown when the tip has a video.
            Node("PlayMark", player.thumbnail.transform, typeof(Image));
            player.playImage = Node<RawImage>("PlayImage", player.transform);
            UnityEditor.Events.UnityEventTools.AddPersistentListener(Node<Button>("PlayButton", player.transform, typeof(Image)).onClick, player.Play);
            player.fullScreenThumbnail = Node<Image>("FullscreenThumbnail", player.transform);
            body.youtubePlayer = player;
            return body.gameObject;
        }

        /// <summary>The training scene's tools: the replay capture, the designer console (which destroys itself
        /// unless the account edits configs with permission 99) and the legacy console's spawner (Designer.cs). Made
        /// after the LoadManager, so that they find the training it spawns.</summary>
        public static GameObject[] TrainingSceneObjects()
        {
            var capture = Node<VideoCapture>("VideoCapture", null);
            Set(capture, "settings", CaptureSettings);
            GameObject console = Node("TrainingDesignerConsole", null, typeof(UnityEngine.UIElements.UIDocument), typeof(TrainingDesignerConsole));
            return new[] { capture.gameObject, console, Designer.ConsoleInstantiator() };
        }

        /// <summary>The results screen's replay parts: the save button (locked until a recording exists) and the player's
        /// record switch.</summary>
        public static void AddToResults(ResultsCanvas results)
        {
            var save = Node<Button>("SaveRecordingButton", results.transform, typeof(Image));
            GameObject overlay = Node("DisabledOverlay", save.transform, typeof(Image));
            save.gameObject.AddComponent<SaveRecordingButton>();
            Set(save.GetComponent<SaveRecordingButton>(), "disabledOverlay", overlay);

            var record = Node<ShouldRecordSlider>("ShouldRecordSlider", results.transform);
            var slider = Node<SliderToggle>("Slider", record.transform, typeof(Slider));
            slider.GetComponent<Slider>().maxValue = 1f;
            Set(slider, "clickToToggle", true);
            Set(slider, "OnToggleStateChanged", new UnityEngine.Events.UnityEvent<bool>());
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(slider.OnToggleStateChanged, record.ToggleShouldRecord);
            Set(record, "settings", CaptureSettings);
            Set(record, "slider", slider);
        }

        /// <summary>The main menu's debug panels overlay (F9+F11): the tailored routine's panel and its button.</summary>
        public static void AddToMainScene(MainManager main)
        {
            GameObject overlay = Node("DebugPanels", main.transform, typeof(CanvasGroup));
            var routines = Node<TailoredRoutineDebugger>("RoutinesPanel", overlay.transform);
            Set(routines, "_panelName", "Routines");
            var manager = overlay.AddComponent<DebugPanelsManager>();
            OnClick(Node<Button>("RoutinesButton", overlay.transform, typeof(Image)), () => manager.OpenPanel("Routines"));
        }

        // ---------- visits ----------

        /// <summary>The header's video guides button opens the body; the second tip is chosen.</summary>
        static bool VisitVideoguides()
        {
            GameObject button = MainManager.instance.header.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == "VideoguidesButton")?.gameObject;
            if (button == null) return Flow.Fail("no VideoguidesButton in the header");
            Flow.Click(button);
            VideoGuidesBodyManager body = null;
            if (!Player.Until(() => (body = Object.FindObjectOfType<VideoGuidesBodyManager>()) != null && !MainManager.instance.GetInTask(), 10f))
                return Flow.Fail("the video guides did not load");
            TitleTipItemToggle[] tips = body.GetComponentsInChildren<TitleTipItemToggle>(true);
            Console.WriteLine($"[host] video guides of {SubscriptionHandler.ContentCreator}: " + string.Join(", ", tips.Select(t => $"{t.GetTipData().sectionKey}/{t.labelText.text}")) +
                              "; filters: " + string.Join(", ", body.GetComponentsInChildren<VideoFilterToggle>(true).Select(f => f.GetVideoSkillType() == "" ? "(all)" : f.GetVideoSkillType())));
            if (tips.Length == 0) return Flow.Fail("no video guides");
            TitleTipItemToggle tip = tips.Last();
            Flow.Click(tip.gameObject);
            Player.Wait(0.2f);
            Console.WriteLine($"[host] guide chosen: \"{body.tipTitleText.text}\" - {body.tipDescriptionText.text}; " +
                              $"handed to the player: video {body.youtubePlayer.youtubePlayer.videoId}");
            return body.youtubePlayer.youtubePlayer.videoId != "";
        }

        /// <summary>A training played with the record switch turned on at its results, retried (recorded), and the
        /// recording saved with the results screen's button.</summary>
        static bool VisitRecord()
        {
            if (!PlayTraining(TrainingKey.AIM_WARM_UP)) return false;
            var record = Object.FindObjectOfType<ShouldRecordSlider>();
            if (!PlayerPrefsX.GetBool("record", false)) Flow.Click(Flow.Child(record.gameObject, "Slider"));
            Console.WriteLine($"[host] record setting: {PlayerPrefsX.GetBool("record", false)}");
            if (!ResultsButtonsReady()) return false;
            Flow.Click(Object.FindObjectOfType<ResultsCanvas>().retryButton.gameObject);
            if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f) || !ContinueToTraining(TrainingKey.AIM_WARM_UP)) return false;
            Console.WriteLine($"[host] capturing: {Object.FindObjectOfType<VideoCapture>().IsCapturing}");
            if (!PlayToResults(TrainingKey.AIM_WARM_UP)) return false;
            var save = Object.FindObjectOfType<SaveRecordingButton>();
            if (!Player.Until(() => save.GetComponent<Button>().interactable, 30f)) return Flow.Fail("no recording to save");
            string capture = Path.Combine(Application.persistentDataPath, "Replays", "capture.mp4");
            Console.WriteLine($"[host] recorded: {capture} ({new FileInfo(capture).Length} bytes)");
            Flow.Click(save.gameObject);
            string saved = Application.OpenedUrls.LastOrDefault()?.Substring("file://".Length);
            string file = saved == null ? null : Directory.GetFiles(saved, "*.mp4").OrderBy(File.GetLastWriteTimeUtc).LastOrDefault();
            if (file == null) return Flow.Fail("the recording was not saved");
            Console.WriteLine($"[host] recording saved: {file} ({new FileInfo(file).Length} bytes)");
            return BackToMenu();
        }

        /// <summary>In the brain training, F2 opens the tools hub, whose "Designer console" opens the console; it loads the
        /// training's level documents, and uploads an edit of level 1's spawn radius, which reloads the training; there
        /// the console's next load reads the edit.</summary>
        static bool VisitDesigner()
        {
            if (!PlayTraining(TrainingKey.SHOOTVIVAL_V2, toResults: false)) return false;
            UnityEngine.UIElements.VisualElement root = OpenDesignerConsole();
            if (root == null || !LoadLevels(root)) return false;
            // Level 1's maxSpawnRadius (5), which the brain's spawner reads from Firestore.
            UnityEngine.UIElements.TextField field = root.Query<UnityEngine.UIElements.TextField>().ToList().FirstOrDefault(f => f.value == "5");
            if (field == null) return Flow.Fail("the console shows no field for level 1's maxSpawnRadius (5)");
            Console.WriteLine("[host] designer console: level 1 maxSpawnRadius 5 -> 6");
            field.value = "6";
            ClickButton(root, t => t == "↑  Upload");
            ClickButton(root, t => t.StartsWith("↑  Upload ") && t.EndsWith(" fields"));
            Console.WriteLine("[host] designer console: " + string.Join(" | ", Labels(root).Where(l => l.StartsWith("✓") || l.StartsWith("✕"))));
            // The upload reloads the training with the values just uploaded.
            if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f) || !ContinueToTraining(TrainingKey.SHOOTVIVAL_V2)) return false;
            root = OpenDesignerConsole();
            if (root == null || !LoadLevels(root)) return false;
            bool read = root.Query<UnityEngine.UIElements.TextField>().ToList().Any(f => f.value == "6");
            Console.WriteLine($"[host] designer console: the next load reads level 1's maxSpawnRadius 6: {read}");
            Flow.Press(KeyCode.Escape);
            return (read || Flow.Fail("the uploaded value was not read back")) && PlayToResults(TrainingKey.SHOOTVIVAL_V2) && BackToMenu();
        }

        static UnityEngine.UIElements.VisualElement OpenDesignerConsole()
        {
            Flow.Press(KeyCode.F2);
            var hub = Object.FindObjectOfType<TrainingToolsHub>(true);
            if (hub == null || !hub.IsOpen) return Fail($"F2 did not open the tools hub (permission {PlayerDB.userData.permission})");
            var root = hub.GetComponent<UnityEngine.UIElements.UIDocument>().rootVisualElement;
            Console.WriteLine("[host] F2 tools hub: " + string.Join(" | ", Labels(root).Where(l => l != "")));
            UnityEngine.UIElements.Label entry = root.Query<UnityEngine.UIElements.Label>().ToList().FirstOrDefault(l => l.text == "Designer console");
            if (entry == null) return Fail("no designer console entry");
            Console.WriteLine("[host] click \"Designer console\"");
            UnityEngine.UIElements.HostPanel.Click(entry.parent);
            Player.Frame();
            var console = Object.FindObjectOfType<TrainingDesignerConsole>();
            return console != null && (bool)Get(console, "_isOpen") ? console.GetComponent<UnityEngine.UIElements.UIDocument>().rootVisualElement : Fail("the designer console did not open");
        }

        static UnityEngine.UIElements.VisualElement Fail(string why)
        {
            Flow.Fail(why);
            return null;
        }

        static bool LoadLevels(UnityEngine.UIElements.VisualElement root)
        {
            ClickButton(root, t => t == "↓  Load");
            if (!Player.Until(() => Labels(root).Any(t => t.StartsWith("✓") || t.StartsWith("✕")), 10f)) return Flow.Fail("the designer console did not load");
            Console.WriteLine("[host] designer console load: " + string.Join(" | ", Labels(root).Where(l => l.StartsWith("✓") || l.StartsWith("✕"))));
            return Labels(root).Any(t => t.StartsWith("✓")) || Flow.Fail("the levels did not load");
        }

        /// <summary>F9+F11 shows the main menu's debug panels overlay; each panel opens and closes with its button.</summary>
        static bool VisitDebug()
        {
            FrameLoop.KeyDown(KeyCode.F9);
            Flow.Press(KeyCode.F11);
            FrameLoop.KeyUp(KeyCode.F9);
            Player.Frame();
            var manager = Object.FindObjectOfType<DebugPanelsManager>();
            if (manager == null)
            {
                Console.WriteLine($"[host] debug panels: closed for permission {PlayerDB.userData.permission} (F9+F11 shows nothing)");
                return true;
            }
            Console.WriteLine($"[host] debug panels: F9+F11 shows the overlay (alpha {manager.GetComponent<CanvasGroup>().alpha})");
            foreach (DebugPanel panel in manager.GetComponentsInChildren<DebugPanel>(true))
            {
                GameObject button = Flow.Child(manager.gameObject, panel.PanelName + "Button");
                Flow.Click(button);
                Console.WriteLine($"[host] debug panel {panel.PanelName}: open {panel.gameObject.activeSelf}" +
                                  (panel is TailoredRoutineDebugger ? $", routine status {((TMP_Text)Get(panel, "_statusText")).text}" : ""));
                Flow.Click(button);
                Console.WriteLine($"[host] debug panel {panel.PanelName}: open {panel.gameObject.activeSelf}");
            }
            return true;
        }

        // ---------- playing a training from the main menu ----------

        internal static bool PlayTraining(TrainingKey key, bool toResults = true)
        {
            // Back from a training the menu reopens the training section; home first, so that the section is built anew.
            Flow.Click(Flow.Child(MainManager.instance.header, "HomeButton"));
            Flow.Click(Flow.Child(MainManager.instance.header, "TrainingsButton"));
            if (!Player.Until(() => Object.FindObjectOfType<TrainingBodyManager>() is TrainingBodyManager b && (bool)Get(b, "_buildComplete"), 10f))
                return Flow.Fail("no training cards");
            TrainingCard card = Object.FindObjectsOfType<TrainingCard>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.training == key);
            if (card == null) return Flow.Fail("no card for " + key);
            Flow.Click(((Button)Get(card.GetComponentInChildren<BaseCard>(), "_cardButton")).gameObject);
            Flow.Click(((Button)Get(Object.FindObjectOfType<TrainingDetailPanel>(), "_playButton")).gameObject);
            if (!Player.Until(() => Flow.Active("LoadingTrainingScene"), 10f)) return Flow.Fail(key + " did not start");
            return ContinueToTraining(key) && (!toResults || PlayToResults(key));
        }

        internal static bool ContinueToTraining(TrainingKey key)
        {
            if (!Player.Until(() => Object.FindObjectOfType<TrainingSceneLoader>() is TrainingSceneLoader l && (bool)Get(l, "_readyToChange"), 60f))
                return Flow.Fail("the training scene did not load");
            Flow.Press(KeyCode.Space);
            return Player.Until(() => Object.FindObjectOfType<TrainingParent>() != null, 10f) || Flow.Fail("no training manager");
        }

        internal static bool PlayToResults(TrainingKey key)
        {
            if (!Player.Until(() => { Flow.Play(key); return Object.FindObjectOfType<ResultsCanvas>() != null; }, 600f))
                return Flow.Fail(key + " did not end");
            Player.Wait(1f);
            Console.WriteLine($"[host] {key} results screen");
            return true;
        }

        internal static bool ResultsButtonsReady()
        {
            ResultsCanvas results = Object.FindObjectOfType<ResultsCanvas>();
            return Player.Until(() => !TrainingProgression.AppliesTo(TrainingConfig.GetCurrentTrainingData()) ||
                                      results.exitButton.GetComponent<CanvasGroup>() is CanvasGroup g && g.interactable, 20f)
                   || Flow.Fail("the results screen's buttons stayed locked");
        }

        internal static bool BackToMenu()
        {
            if (!ResultsButtonsReady()) return false;
            Flow.Click(Object.FindObjectOfType<ResultsCanvas>().exitButton.gameObject);
            return Player.Until(() => Flow.Active("MainScene") && MainManager.instance != null, 30f) || Flow.Fail("MainScene did not open");
        }

        internal static List<string> Labels(UnityEngine.UIElements.VisualElement root) =>
            root.Query<UnityEngine.UIElements.Label>().ToList().Select(l => l.text ?? "").ToList();

        internal static void ClickButton(UnityEngine.UIElements.VisualElement root, Func<string, bool> text)
        {
            UnityEngine.UIElements.Button button = root.Query<UnityEngine.UIElements.Button>().ToList().FirstOrDefault(b => b.text != null && text(b.text));
            if (button == null)
            {
                Console.WriteLine("[host] no such button among: " + string.Join(" | ", root.Query<UnityEngine.UIElements.Button>().ToList().Select(b => b.text)) + " / " + string.Join(" | ", Labels(root).Where(l => l.Length > 0).Take(40)));
                return;
            }
            Console.WriteLine($"[host] click \"{button.text}\"");
            UnityEngine.UIElements.HostPanel.Click(button);
            Player.Frame();
        }
    }
}
