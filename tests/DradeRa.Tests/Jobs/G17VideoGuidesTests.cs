using Xunit;
using Firebase.Firestore;
using TMPro;
using Unity.VideoHelper;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using YoutubePlayer;

namespace DradeRa.Tests.Jobs
{
    /// <summary>G17: video guides and tips from the content creator's store, and a training's replay captured to a file.</summary>
    [Collection("Game")]
    public class G17VideoGuidesTests
    {
        static T Ui<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static TipData Tip(bool enabled, string video, string title) => new TipData
        {
            enabled = enabled, videoURL = video, titles = { ["en"] = title }, descriptions = { ["en"] = title + " explained" }
        };

        [Fact]
        public void Video_guides_list_the_creators_tips_filter_them_by_section_and_show_the_chosen_one()
        {
            Scene.Fresh();
            FrameLoop.ResourcesFolder = Scene.GameResources();
            PlayerPrefs.SetString("languageSufix", "en");
            new LocalizationManager();
            PlayerDB.PLAYER_KEY = "g17-" + Guid.NewGuid().ToString("N");
            string creator = "creator-" + PlayerDB.PLAYER_KEY;

            // The subscription names the content creator whose guides the player sees.
            FirebaseFirestore.DefaultInstance.Collection("UserSubscriptions").Document(PlayerDB.PLAYER_KEY)
                .SetAsync(new Dictionary<string, object> { ["contentCreator"] = creator }).Wait();
            Task loading = SubscriptionHandler.LoadSubscription();
            Assert.True(Scene.TickUntil(() => loading.IsCompleted));
            Assert.Equal(creator, SubscriptionHandler.ContentCreator);

            // The creator's store holds a document a section, and the section's tips under it: one tip is switched off.
            foreach (string section in new[] { "BASIC", "ROLES" })
                FirebaseFirestore.DefaultInstance.Document(FirestoreCollections.CONTENT_CREATOR_VIDEOGUIDES_PATH + "/" + section)
                    .SetAsync(new Dictionary<string, object> { ["enabled"] = true }).Wait();
            Assert.True(PlayerDB.SaveTip("t1", "BASIC", Tip(true, "https://www.youtube.com/watch?v=abc123&t=5", "Last hits")).Result);
            Assert.True(PlayerDB.SaveTip("t2", "ROLES", Tip(true, "https://youtu.be/def456", "Jungle")).Result);
            Assert.True(PlayerDB.SaveTip("t3", "ROLES", Tip(false, "https://youtu.be/zzz", "Hidden")).Result);

            VideoGuidesBodyManager body = null;
            FrameLoop.Build(() =>
            {
                var audio = new GameObject("Audio", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
                audio.AddComponent<AudioManager>();
                var main = FrameLoop.BuildAsset(() => new GameObject("Main", typeof(CanvasGroup)).AddComponent<MainManager>());
                MainManager.instance = main.With("canvasGroup", main.GetComponent<CanvasGroup>());

                var root = new GameObject("VideoGuides", typeof(RectTransform));
                root.SetActive(false);
                body = root.AddComponent<VideoGuidesBodyManager>();
                body.tipsScroll = Ui<ScrollRect>("Scroll", root.transform);
                body.tipsToggleGroup = Ui<ToggleGroup>("Tips", root.transform);
                body.tipInfoContent = new GameObject("Info");
                body.tipTitleText = Ui<TextMeshProUGUI>("Title", root.transform);
                body.tipDescriptionText = Ui<TextMeshProUGUI>("Description", root.transform);
                var filters = Ui<RectTransform>("Filters", root.transform);
                var all = Ui<VideoFilterToggle>("All", filters);
                all.gameObject.AddComponent<Toggle>();
                Ui<TextMeshProUGUI>("Label", all.transform);
                body.With("videoPanel", Ui<RectTransform>("VideoPanel", root.transform))
                    .With("videoSearchPanel", Ui<RectTransform>("Search", root.transform)).With("filterPanel", filters);

                var player = Ui<VideoguideYoutubePlayer>("Player", root.transform);
                player.gameObject.AddComponent<VideoPlayer>();
                player.videoController = player.gameObject.AddComponent<VideoController>();
                player.youtubePlayer = player.gameObject.AddComponent<InvidiousPlayer>();
                player.thumbnail = Ui<RawImage>("Thumbnail", player.transform);
                Ui<RectTransform>("Play", player.thumbnail.transform);
                player.playImage = Ui<RawImage>("PlayImage", player.transform);
                player.fullScreenThumbnail = Ui<Image>("Full", player.transform);
                body.youtubePlayer = player;

                body.tipPrefab = FrameLoop.BuildAsset(() =>
                {
                    var card = Ui<TitleTipItemToggle>("Card", null);
                    card.labelText = Ui<TextMeshProUGUI>("Label", card.transform);
                    card.thumbnail = Ui<RawImage>("Thumb", card.transform);
                    return card.gameObject;
                });
                body.filterTogglePrefab = FrameLoop.BuildAsset(() =>
                {
                    var toggle = Ui<VideoFilterToggle>("Filter", null);
                    toggle.gameObject.AddComponent<Toggle>();
                    Ui<TextMeshProUGUI>("Label", toggle.transform).gameObject.AddComponent<AutoSizeParentUI>();
                    return toggle.gameObject;
                });
                body.filterSeparatorPrefab = FrameLoop.BuildAsset(() => new GameObject("Separator", typeof(RectTransform)));
            });
            body.gameObject.SetActive(true);

            var cards = new List<TitleTipItemToggle>();
            Assert.True(Scene.TickUntil(() => (cards = body.GetComponentsInChildren<TitleTipItemToggle>(true).ToList()).Count == 2
                                              && body.GetComponentsInChildren<VideoFilterToggle>(true).Length == 3));
            FrameLoop.Tick(0.1f);
            Assert.Equal(new[] { "Last hits", "Jungle" }, cards.Select(c => c.labelText.text));
            Assert.True(((CanvasGroup)MainManager.instance.Get("canvasGroup")).interactable);   // the busy state is cleared

            // The ROLES filter leaves only the ROLES card.
            var roles = body.GetComponentsInChildren<VideoFilterToggle>(true).Single(f => f.GetVideoSkillType() == "ROLES");
            roles.GetComponent<Toggle>().isOn = true;
            Assert.Equal(new[] { false, true }, cards.Select(c => c.gameObject.activeSelf));

            // Choosing the card shows its texts and hands its video id to the player.
            cards[1].ShowVideo();
            Assert.Equal("Jungle", body.tipTitleText.text);
            Assert.Equal("Jungle explained", body.tipDescriptionText.text);
            Assert.Equal("def456", body.youtubePlayer.youtubePlayer.videoId);
            Assert.True(((RectTransform)body.Get("videoPanel")).gameObject.activeSelf);
        }

        [Fact]
        public void A_guide_plays_from_its_local_file_and_an_unknown_or_expired_guide_is_reported_failed()
        {
            Scene.Fresh();
            File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "intro.mp4"), new byte[16]);
            using var backend = new System.Net.HttpListener();
            int port = FreePort();
            backend.Prefixes.Add($"http://127.0.0.1:{port}/");
            backend.Start();
            _ = Task.Run(async () =>
            {
                var context = await backend.GetContextAsync();          // a packet whose signed url has expired
                byte[] body = System.Text.Encoding.UTF8.GetBytes(@"{ ""url"": ""https://cdn.invalid/a.mp4"", ""guideId"": ""old"", ""expiresAt"": ""2000-01-01T00:00:00Z"" }");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });

            GuidePlayback local = null, remote = null;
            GuideVisualizer visualizer = null;
            var texture = new RenderTexture(16, 16, 0);
            int failures = 0;
            FrameLoop.Build(() =>
            {
                var screen = new GameObject("Screen", typeof(RectTransform)).AddComponent<RawImage>();
                visualizer = new GameObject("Visualizer").AddComponent<GuideVisualizer>().With("_screen", screen).With("_renderTexture", texture);
                var source = new GameObject("Local").AddComponent<LocalVideoSource>();
                var mappings = (System.Collections.IList)source.Get("_mappings");
                mappings.Add(Mapping("intro", "intro.mp4"));
                var failed = new UnityEngine.Events.UnityEvent();
                failed.AddListener(() => failures++);
                local = new GameObject("Playback").AddComponent<GuidePlayback>().With("_source", source).With("_visualizer", visualizer).With("_onPlaybackFailed", failed);
                var remoteSource = new GameObject("Backend").AddComponent<BackendVideoSource>().With("_endpointUrl", $"http://127.0.0.1:{port}/packet");
                var remoteScreen = new GameObject("RemoteScreen", typeof(RectTransform)).AddComponent<RawImage>();
                var remoteVisualizer = new GameObject("RemoteVisualizer").AddComponent<GuideVisualizer>().With("_screen", remoteScreen).With("_renderTexture", texture);
                remote = new GameObject("RemotePlayback").AddComponent<GuidePlayback>().With("_source", remoteSource).With("_visualizer", remoteVisualizer).With("_onPlaybackFailed", failed);
            });

            local.PlayGuide("intro");
            Assert.True(Scene.TickUntil(() => visualizer.IsPlaying));
            Assert.Equal("file://" + Path.Combine(Application.streamingAssetsPath, "intro.mp4"), visualizer.GetComponent<VideoPlayer>().url);
            Assert.Same(texture, ((RawImage)visualizer.Get("_screen")).texture);

            // Each failure reaches the playback's failed event (an expired video raises it twice: the visualizer's error and Show's false).
            local.PlayGuide("unknown");                                   // no mapping
            Assert.True(Scene.TickUntil(() => failures == 1));
            remote.PlayGuide("old");                                      // the backend's packet has expired
            Assert.True(Scene.TickUntil(() => failures > 1));
        }

        static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static object Mapping(string guideId, string fileName)
        {
            object mapping = Activator.CreateInstance(typeof(LocalVideoSource).GetNestedType("GuideMapping", System.Reflection.BindingFlags.NonPublic));
            mapping.GetType().GetField("guideId").SetValue(mapping, guideId);
            mapping.GetType().GetField("fileName").SetValue(mapping, fileName);
            return mapping;
        }

        [Fact]
        public void A_training_is_captured_to_the_replay_file_through_the_encoder_process()
        {
            string dir = Scene.Fresh();
            // The encoder the game starts: a stand-in for ffmpeg that confirms, then keeps the raw frames it is piped.
            string ffmpeg = Path.Combine(Application.streamingAssetsPath, "FFmpeg", "ffmpeg.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(ffmpeg));
            File.WriteAllText(ffmpeg, "#!/bin/sh\necho 'Stream mapping:' >&2\nfor a; do out=\"$a\"; done\ncat > \"$out\"\n");
            File.SetUnixFileMode(ffmpeg, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            var settings = ScriptableObject.CreateInstance<VideoCaptureSettings>();
            settings.downSampleWidth = 32;
            settings.downSampleHeight = 18;
            settings.minimumFrames = 10;
            settings.enablePerformanceAdaptation = false;
            VideoCapture capture = null;
            FrameLoop.Build(() => capture = new GameObject("Capture").AddComponent<VideoCapture>().With("settings", settings));
            string finished = null;
            capture.OnCaptureFinished += path => finished = path;

            Assert.True(Scene.TickUntil(() => capture.IsCapturing, 1f / 30f));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 2500) { FrameLoop.Tick(1f / 30f); Thread.Sleep(10); }
            capture.StopCapture();
            Assert.True(Scene.TickUntil(() => finished != null, 1f / 30f));

            Assert.Equal(Path.Combine(Application.persistentDataPath, "Replays", "capture.mp4"), finished);
            long frame = 32 * 18 * 4;
            long length = new FileInfo(finished).Length;
            Assert.True(length >= 10 * frame && length % frame == 0, $"{length} bytes");
        }
    }
}
