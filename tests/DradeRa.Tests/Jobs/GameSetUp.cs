// Shared set-up of the job tests: the game's data in a temp folder of its own (PlayerPrefs, Firestore and Auth
// stand-ins), the frame loop started afresh on this thread, the game's own Resources folder, and a player signed in
// and loaded the way the login does it (account, profile saved, PlayerDB.LoadUserData).
using System.Runtime.CompilerServices;
using Firebase.Auth;
using UnityEngine;
using Xunit;

namespace DradeRa.Tests.Jobs
{
    /// <summary>A server on 127.0.0.1 standing for the game's cloud functions: answers each path with the status and body
    /// the test gives, and keeps what was asked (path with query, Authorization header, body).</summary>
    internal sealed class LocalFunctions : IDisposable
    {
        readonly System.Net.HttpListener _listener = new System.Net.HttpListener();
        public readonly Dictionary<string, (int status, string body)> Answers = new Dictionary<string, (int, string)>();
        public readonly List<(string path, string authorization, string body)> Asked = new List<(string, string, string)>();
        public string Url { get; }

        public LocalFunctions()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _ = Serve();
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (Asked) Asked.Add((context.Request.Url.PathAndQuery, context.Request.Headers["Authorization"], body));
                var (status, answer) = Answers.TryGetValue(context.Request.Url.AbsolutePath, out var a) ? a : (404, "{\"error\":\"not_found\"}");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() { _listener.Stop(); _listener.Close(); }
    }

    internal static class GameSetUp
    {
        static GameSetUp()
        {
            // Firestore keeps its folder for the whole run: one temp folder, and a new player key per test.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(Firebase.StandInData.FolderVariable)))
                Environment.SetEnvironmentVariable(Firebase.StandInData.FolderVariable, TempFolder("firebase"));
        }

        public static string TempFolder(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), "dradera-jobs", name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        static string ResourcesFolder([CallerFilePath] string here = "")
            => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "002_DradeRa", "Resources"));

        /// <summary>A fresh game on this thread: PlayerPrefs in a new folder, the frame loop reset, the translations loaded.</summary>
        public static void Start()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", TempFolder("player"));
            FrameLoop.Reset();
            FrameLoop.ResourcesFolder = ResourcesFolder();
            PlayerDB.Logout();
            new LocalizationManager();
        }

        /// <summary>Start, then a new account signed in and its profile loaded as LoginHandler does.</summary>
        public static FirebaseUser StartSignedIn()
        {
            Start();
            var auth = FirebaseAuth.DefaultInstance;
            var user = Wait(auth.CreateUserWithEmailAndPasswordAsync($"p{Guid.NewGuid():N}@example.test", "secret-123")).User;
            PlayerDB.PLAYER_KEY = user.UserId;
            PlayerDB.userData = UserData.CreateDefaultUserData(user);
            Assert.True(Wait(PlayerDB.SaveUserData()));
            Assert.Equal(PlayerDB.LoadUserDataResultData.ResultType.Success, Wait(PlayerDB.LoadUserData()).Result);
            return user;
        }

        /// <summary>Ticks the frame loop until the task is done (continuations come back on the loop's thread).</summary>
        public static T Wait<T>(Task<T> task) { Wait((Task)task); return task.Result; }

        public static void Wait(Task task)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!task.IsCompleted && DateTime.UtcNow < until) { FrameLoop.Tick(1f / 60f); Thread.Sleep(1); }
            Assert.True(task.IsCompleted, "the game's task did not finish");
            task.GetAwaiter().GetResult();
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        /// <summary>A serialized field filled as the scene file would.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, value); return target; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>The training definitions that Resources/TrainingDefinitions holds in a build (the game's data file).</summary>
        public static void TrainingDefinitions([CallerFilePath] string here = "")
        {
            if (Resources.Load<TrainingDefinitionsList>("TrainingDefinitions") != null) return;
            var list = ScriptableObject.CreateInstance<TrainingDefinitionsList>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(ResourcesFolder(here), "TrainingDefinitions.json")), list);
            FrameLoop.RegisterResource("TrainingDefinitions", list);
        }

        /// <summary>A ScriptableObject read from the game's data file Resources/{name}.json.</summary>
        public static T GameData<T>(string name, [CallerFilePath] string here = "") where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(ResourcesFolder(here), name + ".json")), asset);
            return asset;
        }

        /// <summary>An asset that the game asks ResourcesFactory for by name, as the build's resources would answer it.</summary>
        public static void FactoryAsset(string name, UnityEngine.Object asset)
        {
            if (Resources.Load<ResourcesDataSO>("ResourcesDataSO") == null)
            {
                var data = ScriptableObject.CreateInstance<ResourcesDataSO>();
                data.ResourcesFolderDataList = new List<ResourcesFolderStructData>();
                FrameLoop.RegisterResource("ResourcesDataSO", data);
            }
            ResourcesFactory.LoadResourcesFactory();
            var objects = (Dictionary<string, UnityEngine.Object>)typeof(ResourcesFactory).GetField("_objectsDictionary", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            objects[name] = asset;
        }

        /// <summary>The game's cursor as the main canvas holds it (the input settings and the popups use it).</summary>
        public static CursorController Cursor()
        {
            var cursor = Add<CursorController>("Cursor", new GameObject("Canvas").transform);
            var colors = ScriptableObject.CreateInstance<CursorColorSO>();
            colors.defaultCursorColor = new CursorColor { colorKey = "Black" };
            colors._cursorList = new List<CursorColor>();
            Set(cursor, "_cursorColors", colors);
            Set(cursor, "_image", Add<UnityEngine.UI.Image>("Image", cursor.transform));
            Set(cursor, "_outline", Add<UnityEngine.UI.Image>("Outline", cursor.transform));
            return cursor;
        }

        public static Dictionary<string, object> Doc(string path)
        {
            var snap = Wait(Firebase.Firestore.FirebaseFirestore.DefaultInstance.Document(path).GetSnapshotAsync());
            return snap.Exists ? snap.ToDictionary() : null;
        }
    }
}
