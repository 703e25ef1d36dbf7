// Stand-in for Unity's player loop. The host program (which takes the place of the Unity player) drives it:
//
//   FrameLoop.Tick(deltaSeconds)          one frame: Time advances; FixedUpdate (in fixed steps of Time.fixedDeltaTime),
//                                         Start (before a behaviour's first Update), Update, Invoke,
//                                         coroutines (null, WaitForSeconds, CustomYieldInstruction such as WaitUntil/WaitWhile/
//                                         WaitForSecondsRealtime, nested IEnumerator, Coroutine, AsyncOperation), the engine's own
//                                         components (NavMeshAgent, Animator, ...), LateUpdate, WaitForEndOfFrame, then the
//                                         Destroy calls of the frame and any scene load asked for during it.
//   FrameLoop.Run(seconds, step)          ticks until that much time has passed.
//   FrameLoop.Build(action)               runs action with the lifecycle held: game objects made in it get Awake/OnEnable once it
//                                         returns (as when Unity loads a scene), so fields set after AddComponent are seen in Awake.
//   FrameLoop.BuildAsset(func)            makes a prefab or other asset: game objects made in it never run their behaviours and
//                                         aren't found by Find*; Instantiate clones them into play.
//   FrameLoop.RegisterScene(name, build)  the builder SceneManager.LoadScene(name) runs (scene index = order of registration).
//   FrameLoop.RegisterResource(path, obj) what Resources.Load(path) answers; FrameLoop.ResourcesFolder: a folder whose files
//                                         Resources.Load<TextAsset>/<Texture2D> also reads (path without extension).
//   FrameLoop.KeyDown/KeyUp(KeyCode), SetMousePosition, MouseDown/MouseUp(button), SetAxis(name, value), SetScrollDelta,
//                                         TypeText(text): the input the next Tick reports (Down/Up flags last one frame).
//   FrameLoop.Reset()                     destroys every object and starts the clock again (for tests).
//   FrameLoop.EngineUpdate                event raised once a frame after Update (engine components and other stand-ins hook in).
// The thread that runs the loop gets a SynchronizationContext (if it has none): the game's async continuations come back
// to it at the start of the next Tick, as on Unity's main thread.
// Lifecycle methods are the game classes' own (private or public) methods found by name, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        internal sealed class InvokeEntry { public string method; public float at; public float rate; }

        sealed class LifeMethods
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
        }

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_Destroys = new List<(Object, float)>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly Dictionary<Type, LifeMethods> s_Methods = new Dictionary<Type, LifeMethods>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Named = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<GameObject> s_HeldCreated = new List<GameObject>();
        static readonly HashSet<GameObject> s_HeldSet = new HashSet<GameObject>();
        internal static int s_Hold;          // lifecycle held (FrameLoop.Build, Instantiate, scene building)
        internal static int s_CreatingAssets; // game objects made now are assets (FrameLoop.BuildAsset)
        static bool s_InTick;
        static float s_FixedAccumulator;
        internal static readonly List<Action> s_AfterTick = new List<Action>();

        /// <summary>Raised once a frame after Update and the coroutines, with the frame's (scaled) delta time; the engine's own
        /// components (NavMeshAgent, Animator, ParticleSystem...) and other stand-ins hook their per-frame work here.</summary>
        public static event Action<float> EngineUpdate;

        public static bool InTick => s_InTick;

        // ===================== host API =====================

        public static void Tick(float deltaTime)
        {
            if (s_InTick) throw new InvalidOperationException("FrameLoop.Tick is not reentrant");
            s_InTick = true;
            MainThreadContext.EnsureInstalled();
            try
            {
                Input.BeginFrame();
                MainThreadContext.RunPending();
                Time.s_FrameCount++;
                Time.s_UnscaledDeltaTime = deltaTime;
                Time.s_UnscaledTime += deltaTime;
                Time.s_Realtime += deltaTime;
                float scaled = Math.Min(deltaTime, Time.maximumDeltaTime) * Time.timeScale;
                Time.s_DeltaTime = scaled;
                Time.s_Time += scaled;

                // fixed steps
                s_FixedAccumulator += scaled;
                float fdt = Time.fixedDeltaTime;
                while (fdt > 0f && s_FixedAccumulator >= fdt)
                {
                    s_FixedAccumulator -= fdt;
                    Time.s_FixedTime += fdt;
                    Time.s_FixedUnscaledTime += fdt;
                    Time.s_InFixedStep = true;
                    try
                    {
                        Physics.Step(fdt);
                        foreach (var mb in Snapshot()) if (Runs(mb)) Call(mb, M(mb).FixedUpdate);
                        RunCoroutines(Phase.Fixed);
                    }
                    finally { Time.s_InFixedStep = false; }
                }

                RunStarts();
                foreach (var mb in Snapshot()) if (Runs(mb)) Call(mb, M(mb).Update);
                RunInvokes();
                RunCoroutines(Phase.Normal);
                try { EngineUpdate?.Invoke(scaled); } catch (Exception e) { Debug.LogException(e); }
                foreach (var mb in Snapshot()) if (Runs(mb)) Call(mb, M(mb).LateUpdate);
                RunCoroutines(Phase.EndOfFrame);
                RunDestroys();
                var after = s_AfterTick.ToArray();
                s_AfterTick.Clear();
                foreach (var a in after) a();
            }
            finally { s_InTick = false; }
        }

        public static void Run(float seconds, float step = 1f / 60f)
        {
            for (float t = 0f; t < seconds - 1e-6f; t += step) Tick(step);
        }

        public static void Build(Action build)
        {
            s_Hold++;
            try { build(); }
            finally { s_Hold--; if (s_Hold == 0) WakeHeld(); }
        }

        public static T BuildAsset<T>(Func<T> build)
        {
            s_CreatingAssets++;
            try { return build(); }
            finally { s_CreatingAssets--; }
        }

        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);
        public static string ResourcesFolder { get => Resources.s_Folder; set => Resources.s_Folder = value; }

        public static void KeyDown(KeyCode key) => Input.Press(key);
        public static void KeyUp(KeyCode key) => Input.Release(key);
        public static void MouseDown(int button) => Input.Press(KeyCode.Mouse0 + button);
        public static void MouseUp(int button) => Input.Release(KeyCode.Mouse0 + button);
        public static void SetMousePosition(Vector3 position) => Input.s_MousePosition = position;
        public static void SetScrollDelta(Vector2 delta) => Input.s_PendingScroll = delta;
        public static void SetAxis(string axisName, float value) => Input.s_Axes[axisName] = value;
        public static void TypeText(string text) => Input.s_PendingString += text;

        public static void Reset()
        {
            foreach (var go in s_GameObjects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            s_GameObjects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_ScriptableObjects.Clear(); s_AfterTick.Clear();
            s_Hold = 0; s_CreatingAssets = 0; s_HeldCreated.Clear(); s_HeldSet.Clear(); s_FixedAccumulator = 0f;
            Time.s_Time = Time.s_DeltaTime = Time.s_UnscaledTime = Time.s_UnscaledDeltaTime = Time.s_FixedTime = Time.s_FixedUnscaledTime = Time.s_LevelLoadTime = 0f;
            Time.s_Realtime = 0; Time.s_FrameCount = 0; Time.timeScale = 1f;
            Input.ResetAll();
            SceneManager.ResetScenes();
            Application.HasQuit = false;
        }

        // ===================== registry =====================

        internal static void Register(GameObject go)
        {
            MainThreadContext.EnsureInstalled();
            s_GameObjects.Add(go);
            if (s_Hold > 0) { s_HeldCreated.Add(go); s_HeldSet.Add(go); }
        }
        internal static void Unregister(GameObject go) => s_GameObjects.Remove(go);
        internal static void Register(ScriptableObject so) => s_ScriptableObjects.Add(so);
        internal static IEnumerable<GameObject> LiveGameObjects() => s_GameObjects.Where(g => !g.m_Destroyed && !g.IsAsset).ToArray();
        internal static IEnumerable<GameObject> AllGameObjects() => s_GameObjects.ToArray();
        internal static int RootIndex(Transform t) => s_GameObjects.Where(g => g.transform.parent == null && g.m_SceneHandle == t.gameObject.m_SceneHandle).ToList().IndexOf(t.gameObject);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (var so in s_ScriptableObjects.ToArray()) if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
            foreach (var go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Behaviours in creation order, those with [DefaultExecutionOrder] placed by its order (as Unity's script execution order).
        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
        static int Order(MonoBehaviour mb)
        {
            var t = mb.GetType();
            if (!s_Order.TryGetValue(t, out var o))
                s_Order[t] = o = (t.GetCustomAttributes(typeof(DefaultExecutionOrder), true).FirstOrDefault() as DefaultExecutionOrder)?.order ?? 0;
            return o;
        }
        static MonoBehaviour[] Snapshot() => s_Behaviours.OrderBy(Order).ToArray();
        static bool Runs(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Started && mb.m_OnEnableCalled;

        // ===================== lifecycle =====================

        static LifeMethods M(MonoBehaviour mb)
        {
            var t = mb.GetType();
            if (!s_Methods.TryGetValue(t, out var m))
            {
                m = new LifeMethods
                {
                    Awake = FindLife(t, "Awake"), OnEnable = FindLife(t, "OnEnable"), Start = FindLife(t, "Start"),
                    Update = FindLife(t, "Update"), LateUpdate = FindLife(t, "LateUpdate"), FixedUpdate = FindLife(t, "FixedUpdate"),
                    OnDisable = FindLife(t, "OnDisable"), OnDestroy = FindLife(t, "OnDestroy"),
                    OnApplicationQuit = FindLife(t, "OnApplicationQuit"),
                    OnApplicationPause = FindMethod(t, "OnApplicationPause"), OnApplicationFocus = FindMethod(t, "OnApplicationFocus"),
                };
                s_Methods[t] = m;
            }
            return m;
        }

        static MethodInfo FindLife(Type t, string name)
        {
            for (var bt = t; bt != null && bt != typeof(MonoBehaviour); bt = bt.BaseType)
            {
                var m = bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsAbstract);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>A method by name on the type or its bases (any access), preferring no parameters, then one.</summary>
        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (s_Named.TryGetValue((t, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var bt = t; bt != null && found == null; bt = bt.BaseType)
            {
                var ms = bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsAbstract && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length);
                found = ms.FirstOrDefault();
            }
            s_Named[(t, name)] = found;
            return found;
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            if (m == null || mb.m_Destroyed) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            catch (Exception e) { Debug.LogException(e, mb); }
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            s_Behaviours.Add(mb);
            if (mb.gameObject.m_WasActive) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, M(mb).Awake);
            }
            if (mb.enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.m_WasActive)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, M(mb).OnEnable);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Call(mb, M(mb).OnDisable);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.gameObject == null || !mb.gameObject.m_WasActive || !mb.m_Awoken) return;
            if (mb.enabled) Wake(mb);
            else Disable(mb);
        }

        static bool InPlay(GameObject go) => !go.m_Destroyed && go.activeInHierarchy && !go.IsAsset && !IsHeld(go);
        static bool IsHeld(GameObject go)
        {
            if (s_HeldSet.Count == 0) return false;
            for (var t = go.transform; t != null; t = t.parent) if (s_HeldSet.Contains(t.gameObject)) return true;
            return false;
        }

        internal static void RefreshActive(GameObject go)
        {
            if (go == null || go.m_Destroyed) return;
            bool now = InPlay(go);
            if (now != go.m_WasActive)
            {
                go.m_WasActive = now;
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now) Wake(mb);
                    else
                    {
                        Disable(mb);
                        mb.StopAllCoroutines();
                    }
                    if (go.m_WasActive != now) return; // changed again by a callback
                }
            }
            foreach (var child in go.transform.m_Children.ToArray()) RefreshActive(child.gameObject);
        }

        static void WakeHeld()
        {
            var created = s_HeldCreated.ToArray();
            var set = new HashSet<GameObject>(s_HeldSet);
            s_HeldCreated.Clear();
            s_HeldSet.Clear();
            foreach (var go in created)
                if (!go.m_Destroyed && (go.transform.parent == null || !set.Contains(go.transform.parent.gameObject)))
                    RefreshActive(go);
        }

        /// <summary>Starts every enabled behaviour not started yet, and again those that a Start made, until none is left,
        /// so that a behaviour made in another's Start has started before the frame's Update.</summary>
        static void RunStarts()
        {
            for (bool started = true; started;)
            {
                started = false;
                foreach (var mb in Snapshot())
                {
                    if (mb.m_Started || mb.m_Destroyed || !mb.m_OnEnableCalled) continue;
                    mb.m_Started = started = true;
                    var r = Call(mb, M(mb).Start);
                    if (r is IEnumerator e && !mb.m_Destroyed) StartCoroutine(mb, e, "Start");
                }
            }
        }

        internal static void DestroyBehaviour(MonoBehaviour mb)
        {
            if (mb.gameObject != null && mb.gameObject.m_WasActive) Disable(mb);
            mb.StopAllCoroutines();
            mb.m_Invokes.Clear();
            if (mb.m_Awoken) Call(mb, M(mb).OnDestroy);
            s_Behaviours.Remove(mb);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj.m_DestroyPending && t <= 0f) { }
            obj.m_DestroyPending = true;
            s_Destroys.Add((obj, Time.s_Time + Math.Max(0f, t)));
        }

        static void RunDestroys()
        {
            var due = s_Destroys.Where(d => d.at <= Time.s_Time + 1e-6f).ToList();
            foreach (var d in due) s_Destroys.Remove(d);
            foreach (var d in due) if (!d.obj.m_Destroyed) d.obj.DestroyNow();
        }

        internal static void ApplicationEvent(string name, object arg)
        {
            foreach (var mb in Snapshot())
            {
                if (mb.m_Destroyed || !mb.m_Awoken) continue;
                var lm = M(mb);
                var m = name == "OnApplicationQuit" ? lm.OnApplicationQuit : name == "OnApplicationPause" ? lm.OnApplicationPause : lm.OnApplicationFocus;
                if (m == null) continue;
                Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
        }

        // ===================== Invoke =====================

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (FindMethod(mb.GetType(), method) == null) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{method} couldn't be called."); return; }
            mb.m_Invokes.Add(new InvokeEntry { method = method, at = Time.s_Time + Math.Max(0f, time), rate = rate });
        }

        static void RunInvokes()
        {
            foreach (var mb in Snapshot())
            {
                if (mb.m_Destroyed || mb.m_Invokes.Count == 0) continue;
                foreach (var inv in mb.m_Invokes.ToArray())
                {
                    if (inv.at > Time.s_Time + 1e-6f || !mb.m_Invokes.Contains(inv)) continue;
                    if (inv.rate > 0f) inv.at += inv.rate; else mb.m_Invokes.Remove(inv);
                    Call(mb, FindMethod(mb.GetType(), inv.method));
                    if (mb.m_Destroyed) break;
                }
            }
        }

        // ===================== coroutines =====================

        enum Phase { Normal, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            owner.m_Coroutines.Add(c);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_StepFrame = Time.s_FrameCount;
            c.m_Waiting = null;
            while (!c.m_Done)
            {
                if (c.m_Owner == null || c.m_Owner.m_Destroyed) { Finish(c); return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Waiting = cur;
                if (cur is WaitForSeconds w) c.m_ResumeAt = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.Stop();
            s_Coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            var w = c.m_Waiting;
            switch (w)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                default:
                    if (phase != Phase.Normal || c.m_StepFrame == Time.s_FrameCount) return false;
                    switch (w)
                    {
                        case WaitForSeconds _: return Time.s_Time + 1e-6f >= c.m_ResumeAt;
                        case AsyncOperation op: return op.isDone;
                        case Coroutine other: return other.m_Done;
                        default: return true;
                    }
            }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done) { s_Coroutines.Remove(c); continue; }
                if (c.m_Owner == null || c.m_Owner.m_Destroyed) { Finish(c); continue; }
                if (Ready(c, phase)) Step(c);
            }
        }
    }
}
