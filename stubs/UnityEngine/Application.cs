// Stand-in for Unity's Debug, Application, PlayerPrefs and UnityException.
// Debug writes to the console. Application's paths lie under the folder named by the environment variable
// UNITY_STANDIN_DATA (default: <temp>/unity-standin): persistentDataPath = <folder>/persistent, dataPath = <folder>/data,
// streamingAssetsPath = <folder>/data/StreamingAssets.
// PlayerPrefs are kept in <persistentDataPath>/playerprefs.json, written on Save() and on quit; on the Windows player also
// in the registry key Software\<companyName>\<productName>, as Unity keeps them there (PlayerPrefsRegistry.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
    }

    sealed class ConsoleLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool IsLogTypeAllowed(LogType logType) => logEnabled && (logType == LogType.Exception || logType <= filterLogType);
        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) Debug.Write(logType, message, null); }
        public void Log(object message) => Log(LogType.Log, message);
        public void LogWarning(string tag, object message) => Log(LogType.Warning, $"{tag}: {message}");
        public void LogError(string tag, object message) => Log(LogType.Error, $"{tag}: {message}");
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) Debug.Write(logType, string.Format(format, args), context); }
        public void LogException(Exception exception, Object context) { if (logEnabled) Debug.Write(LogType.Exception, exception, context); }
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        public static ILogger unityLogger { get; } = new ConsoleLogger();

        internal static void Write(LogType type, object message, Object context)
        {
            string text = message is Exception ex ? $"{ex.GetType().FullName}: {ex.Message}\n{ex.StackTrace}" : message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : $"[{type}] ";
            lock (s_Lock)
            {
                var w = type == LogType.Log || type == LogType.Warning ? Console.Out : Console.Error;
                w.WriteLine(prefix + text);
            }
            Application.RaiseLog(message is Exception e2 ? e2.Message : text, message is Exception e3 ? e3.StackTrace ?? "" : "", type);
        }

        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => unityLogger.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => unityLogger.LogException(exception, context);

        public static void Assert(bool condition) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, Object context) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
        LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18,
        Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26,
        Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34,
        Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
        Hindi = 42, Unknown = 43
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        static string Root
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                return string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-standin") : env;
            }
        }
        static string Dir(string sub) { var p = Path.Combine(Root, sub); Directory.CreateDirectory(p); return p.Replace('\\', '/'); }

        public static string persistentDataPath => Dir("persistent");
        public static string dataPath => Dir("data");
        public static string streamingAssetsPath => Dir(Path.Combine("data", "StreamingAssets"));

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused { get; internal set; } = true;
        public static string version { get; set; } = Environment.GetEnvironmentVariable("UNITY_STANDIN_VERSION") ?? "1.0.0";
        public static string productName { get; set; } = Environment.GetEnvironmentVariable("UNITY_STANDIN_PRODUCT") ?? "Game";
        public static string companyName { get; set; } = "DefaultCompany";
        /// <summary>The player the game runs as; a host may set it (e.g. the Windows player the game is built for), else
        /// the machine's own.</summary>
        public static RuntimePlatform platform
        {
            set => _platform = value;
            get
            {
                if (_platform is RuntimePlatform set) return set;
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }
        static RuntimePlatform? _platform;
        public static SystemLanguage systemLanguage
        {
            get
            {
                var name = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                return Enum.TryParse(name, out SystemLanguage l) ? l : SystemLanguage.English;
            }
        }
        /// <summary>Set by the host; reachable by default.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The URLs the game asked to open (the host may show them); nothing is launched.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }

        /// <summary>True once the game has called Quit; the host stops ticking then.</summary>
        public static bool HasQuit { get; internal set; }
        public static int ExitCode { get; private set; }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (HasQuit) return;
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            HasQuit = true;
            ExitCode = exitCode;
            quitting?.Invoke();
            FrameLoop.ApplicationEvent("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        internal static void SetFocus(bool focus)
        {
            isFocused = focus;
            focusChanged?.Invoke(focus);
            FrameLoop.ApplicationEvent("OnApplicationFocus", focus);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> s_Prefs;
        static string s_LoadedFrom;

        /// <summary>The file the preferences are kept in.</summary>
        public static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, JToken> Prefs
        {
            get
            {
                var path = FilePath;
                if (s_Prefs == null || s_LoadedFrom != path)
                {
                    s_LoadedFrom = path;
                    s_Prefs = new Dictionary<string, JToken>();
                    if (File.Exists(path))
                    {
                        try { s_Prefs = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? s_Prefs; }
                        catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                    }
                }
                return s_Prefs;
            }
        }

        public static void SetInt(string key, int value) => Prefs[key] = new JValue(value);
        public static void SetFloat(string key, float value) => Prefs[key] = new JValue(value);
        public static void SetString(string key, string value) => Prefs[key] = new JValue(value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
            => Prefs.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
            => Prefs.TryGetValue(key, out var v) && (v.Type == JTokenType.Float || v.Type == JTokenType.Integer) ? v.Value<float>() : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
            => Prefs.TryGetValue(key, out var v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();
        public static void Save()
        {
            var prefs = Prefs;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented));
            if (Application.platform == RuntimePlatform.WindowsPlayer) PlayerPrefsRegistry.Write(prefs);
        }
    }
}
