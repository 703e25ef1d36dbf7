// The game's start: a host example that does the Unity player's part and no more, on the stand-ins in stubs/. It sets
// up the folder the stand-ins keep their data in, the documents an operator sets up in the Firestore stand-in (software
// status, live training status, level settings; never results), the game's data files as Resources, a builder for each
// scene the game loads, then runs the frame loop and feeds scripted input through the game's main flow (Flow.cs).
//
//   dotnet run --project 002_DradeRa/Host -- [--training KEY] [--data FOLDER] [--operator FILE] [--visit SECTION,...] [--input-file FILE]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace DradeRaHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string training = Option(args, "--training") ?? Flow.DefaultTraining;
            string data = Option(args, "--data") ?? Path.Combine(Path.GetTempPath(), "dradera-host");

            // The stand-ins keep the local accounts, documents, PlayerPrefs and application files here, so a second run
            // finds the remembered account.
            Environment.SetEnvironmentVariable(Firebase.StandInData.FolderVariable, Path.Combine(data, "firebase"));
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", Path.Combine(data, "player"));
            // The build's company and product name key its PlayerPrefs in the registry, where the companion reads them.
            Application.companyName = "JalteLio";
            Application.productName = "JalteLio";
            SynchronizationContext.SetSynchronizationContext(Player.Context);
            using IDisposable results = Rankings.Start(data, Option(args, "--account"));
            using IDisposable lookups = Lookups.Start();

            // The file the game's file browser (settings: import an input file) answers.
            SFB.StandaloneFileBrowser.Answer = Option(args, "--input-file") is string input ? new[] { Path.GetFullPath(input) } : new string[0];
            string operatorFile = Option(args, "--operator") ?? Path.Combine(AppContext.BaseDirectory, "OperatorSetup.json");
            SetUpOperatorDocuments(operatorFile);
            Tools.Operator(Option(args, "--grant-permission"), Option(args, "--content-creator"));
            Scenes.DefinePrefabs();
            Sections.DefinePrefabs();
            AiMicrogame.DefinePrefabs();
            Microgames3.DefinePrefabs();
            Smite.DefinePrefabs();
            Peeling.DefinePrefabs();
            Laning.DefinePrefabs();
            Kiting.DefinePrefabs();
            Spacing.DefinePrefabs();
            SpacingMicrogame.DefinePrefabs();
            SpacingAim.DefinePrefabs();
            Account.DefinePrefabs();
            Controls.DefinePrefabs();
            Designer.DefinePrefabs();
            Options.DefinePrefabs();
            HostAssets.RegisterResources();
            using IDisposable account = Account.Start(data, operatorFile);
            Scenes.Register();

            bool done = Flow.Run(training, (Option(args, "--visit") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries));
            // The player's window closes: Unity's quit (OnApplicationQuit, the PlayerPrefs written), unless the game quit itself.
            Application.Quit();
            return done ? 0 : 1;
        }

        static string Option(string[] args, string name)
        {
            int i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }

        /// <summary>What an operator sets up in Firestore (Host/OperatorSetup.json, or the operator's own copy given with
        /// --operator); the software status names this build's version where the file names none.</summary>
        static void SetUpOperatorDocuments(string file)
        {
            var documents = JObject.Parse(File.ReadAllText(file));
            if (string.IsNullOrEmpty((string)documents["SoftwareStatus/Live"]["version"])) documents["SoftwareStatus/Live"]["version"] = Application.version;
            foreach (KeyValuePair<string, JToken> document in documents)
            {
                Firebase.Firestore.FirebaseFirestore.Seed(document.Key, (Dictionary<string, object>)Plain(document.Value));
                Console.WriteLine($"[host] operator document {document.Key}");
            }
        }

        /// <summary>A JSON value as the plain values a Firestore document holds (maps, lists, long, double, bool, string).</summary>
        static object Plain(JToken token) => token switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
            JArray a => a.Select(Plain).ToList(),
            JValue v => v.Value,
            _ => null,
        };
    }

    /// <summary>The player loop: frames of the stand-in's FrameLoop, and the main thread's SynchronizationContext that
    /// runs the game's await continuations between frames, as Unity's does.</summary>
    public static class Player
    {
        public const float FrameTime = 1f / 60f;
        public static readonly FrameContext Context = new FrameContext();

        public static void Frame()
        {
            FrameLoop.Tick(FrameTime);
            Context.Pump();
            // Real time passes too: the game awaits Task.Delay in places (the username check, sign-in polling).
            Thread.Sleep(1);
        }

        /// <summary>Runs frames until the condition holds; false after the given game seconds.</summary>
        public static bool Until(Func<bool> condition, float seconds = 60f)
        {
            for (float t = 0f; t < seconds; t += FrameTime)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void Wait(float seconds) => Until(() => false, seconds);

        public sealed class FrameContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void Pump()
            {
                int count = _queue.Count;
                while (count-- > 0 && _queue.TryDequeue(out var item))
                {
                    // As in Unity, an exception in a continuation (an async void method) is logged and the loop goes on.
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
