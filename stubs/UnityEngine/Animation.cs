// Stand-in for Unity's animation: nothing is posed. Animator keeps its parameters (declared by its controller or set by the
// code), triggers, layer weights and the state asked for through Play/CrossFade; its normalized time advances with the
// frame loop at its speed, firing the events of the controller's clip named as the state. StateMachineBehaviour, AnimationClip and the legacy Animation component keep plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public class Motion : Object
    {
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
    }

    public class AnimationClip : Motion
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get; set; } = 1f;
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); m_Events.AddRange(value ?? new AnimationEvent[0]); } }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>The clips of the controller (set by whoever builds it).</summary>
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        /// <summary>The parameters the controller declares (set by whoever builds it).</summary>
        public AnimatorControllerParameter[] parameters { get; set; } = new AnimatorControllerParameter[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; parameters = controller?.parameters ?? parameters; }
        public AnimationClip this[string name] { get => m_Overrides.TryGetValue(name, out var c) ? c : null; set => m_Overrides[name] = value; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal float m_Length, m_NormalizedTime, m_Speed;
        internal bool m_Loop;
        [Obsolete] public int nameHash => m_FullPath;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool loop => m_Loop;
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> s_Animators = new List<Animator>();
        static bool s_Hooked;
        readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();
        readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();
        readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        readonly List<string> m_Layers = new List<string> { "Base Layer" };
        readonly Dictionary<int, (int state, float time)> m_States = new Dictionary<int, (int, float)>();

        public Animator() { if (!s_Hooked) { s_Hooked = true; FrameLoop.EngineUpdate += TickAll; } s_Animators.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var declared = runtimeAnimatorController?.parameters ?? new AnimatorControllerParameter[0];
                var extra = m_Values.Where(kv => m_Names.ContainsKey(kv.Key) && declared.All(p => p.nameHash != kv.Key))
                    .Select(kv => new AnimatorControllerParameter
                    {
                        name = m_Names[kv.Key],
                        type = kv.Value is float ? AnimatorControllerParameterType.Float : kv.Value is int ? AnimatorControllerParameterType.Int
                             : kv.Value is Trigger ? AnimatorControllerParameterType.Trigger : AnimatorControllerParameterType.Bool,
                    });
                return declared.Concat(extra).ToArray();
            }
        }

        sealed class Trigger { public bool set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }
        int Id(string name) { int id = StringToHash(name); m_Names[id] = name; return id; }
        T Get<T>(int id, T def)
        {
            if (m_Values.TryGetValue(id, out var v) && v is T t) return t;
            var p = runtimeAnimatorController?.parameters.FirstOrDefault(x => x.nameHash == id);
            if (p != null)
            {
                object d = p.type == AnimatorControllerParameterType.Float ? (object)p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? (object)p.defaultInt : p.defaultBool;
                if (d is T dt) return dt;
            }
            return def;
        }

        public void SetFloat(string name, float value) => m_Values[Id(name)] = value;
        public void SetFloat(int id, float value) => m_Values[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => Get(Id(name), 0f);
        public float GetFloat(int id) => Get(id, 0f);
        public void SetInteger(string name, int value) => m_Values[Id(name)] = value;
        public void SetInteger(int id, int value) => m_Values[id] = value;
        public int GetInteger(string name) => Get(Id(name), 0);
        public int GetInteger(int id) => Get(id, 0);
        public void SetBool(string name, bool value) => m_Values[Id(name)] = value;
        public void SetBool(int id, bool value) => m_Values[id] = value;
        public void SetTrigger(string name) => m_Values[Id(name)] = new Trigger { set = true };
        public void SetTrigger(int id) => m_Values[id] = new Trigger { set = true };
        public void ResetTrigger(string name) => m_Values[Id(name)] = new Trigger { set = false };
        public void ResetTrigger(int id) => m_Values[id] = new Trigger { set = false };

        public int GetLayerIndex(string layerName)
        {
            int i = m_Layers.IndexOf(layerName);
            if (i < 0) { m_Layers.Add(layerName); i = m_Layers.Count - 1; }
            return i;
        }
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(Id(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer, float normalizedTime) => m_States[Math.Max(layer, 0)] = (stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateHashName, layer, normalizedTimeOffset);
        public void Update(float deltaTime)
        {
            foreach (var k in m_States.Keys.ToList())
            {
                var (s, t) = m_States[k];
                m_States[k] = (s, t + deltaTime * speed);
                // The events of the clip named as the state fire on the animator's object as its time passes them.
                var clip = runtimeAnimatorController?.animationClips.FirstOrDefault(c => StringToHash(c.name) == s);
                foreach (var e in clip?.events ?? new AnimationEvent[0])
                    if (e.time > t && e.time <= t + deltaTime * speed) gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
            }
        }

        static void TickAll(float dt)
        {
            foreach (var a in s_Animators.ToArray())
            {
                if (a.m_Destroyed) { s_Animators.Remove(a); continue; }
                if (a.m_GameObject != null && a.isActiveAndEnabled) a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : dt);
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public bool enabled { get; set; }
    }

    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public AnimationState this[string name] => m_States.TryGetValue(name, out var s) ? s : null;
        public void Sample() { }
        public System.Collections.IEnumerator GetEnumerator() => m_States.Values.ToList().GetEnumerator();
    }
}
