using Xunit;
using System.Reflection;
using UnityEngine;

namespace DradeRa.Tests.Jobs
{
    /// <summary>
    /// What these job tests share: the engine, PlayerDB and the stand-ins are one state a process, so these tests run one at a
    /// time (collection "Game"); each gets its own data folders through the stand-ins' environment variables.
    /// </summary>
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection { }

    internal static class Scene
    {
        /// <summary>This run's folders, removed when the run ends.</summary>
        static readonly string Root = CreateRoot();

        static string CreateRoot()
        {
            string root = Path.Combine(Path.GetTempPath(), "g16-23-" + Environment.ProcessId);
            AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { } };
            return root;
        }

        /// <summary>A fresh engine and its own folder for Application's paths and PlayerPrefs; returns that folder.</summary>
        public static string Fresh()
        {
            FrameLoop.Reset();
            string dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", Path.Combine(dir, "unity"));
            return dir;
        }

        /// <summary>Sets a field the inspector sets in the prefab (private [SerializeField] ones too).</summary>
        public static T With<T>(this T target, string field, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null) { info.SetValue(target, value); return target; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static object Get(this object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null) return info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Ticks the frame loop until the condition holds (async continuations come back on the ticks).</summary>
        public static bool TickUntil(Func<bool> done, float step = 0.1f, int wallMilliseconds = 10000)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                if (watch.ElapsedMilliseconds > wallMilliseconds) return false;
                FrameLoop.Tick(step);
                Thread.Sleep(5);
            }
            return true;
        }
    }
}
