using System.Diagnostics;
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
    /// <summary>Video guides and tips from the content creator's store, and a training's replay captured to a file.</summary>
    [Collection("Game")]
    public class VideoGuidesTests
    {
        /// <summary>The host example as its own process with a data folder (and home, where the recording is saved) of its
        /// own; its output.</summary>
        internal static string Host(string data, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.Environment["HOME"] = data;
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", data }.Concat(args))
                start.ArgumentList.Add(arg);
            using Process host = Process.Start(start);
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.True(host.ExitCode == 0, output.Substring(Math.Max(0, output.Length - 3000)));
            return output;
        }

        [Fact]
        public void A_training_is_recorded_and_saved_and_a_creators_guide_is_handed_to_the_player()
        {
            string data = Scene.Fresh();
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            // The record switch on the results screen, Retry: the training is captured through ffmpeg and saved.
            string first = Host(data, "--visit", "record");
            Assert.Matches(@"recording saved: .*/Documents/JalteLio/Replays/Aim Warm-up_\w+_\d+_\d+\.mp4 \([1-9]\d* bytes\)", first);
            // The operator links the account to the creator whose guides the operator data holds.
            string second = Host(data, "--content-creator", "ExampleCreator", "--visit", "videoguides");
            Assert.Contains("video guides of ExampleCreator: BASIC/Last hits, ROLES/Jungle paths; filters: (all), BASIC, ROLES", second);
            Assert.Contains("guide chosen: \"Jungle paths\" - A first clear and where to go next.; handed to the player: video jungle02", second);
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
    }
}
