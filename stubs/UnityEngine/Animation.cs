// Stand-in for Unity's animation: nothing is posed. Animator keeps its parameters (declared by its controller or set by the
// code), triggers, layer weights and the state asked for through Play/CrossFade; its normalized time advances with the
// frame loop at its speed. StateMachineBehaviour, AnimationClip and the legacy Animation component keep plain state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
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
        public float averageDuration => this is AnimationClip c ? c.length : 0f;
        public bool isLooping => this is AnimationClip c && c.isLooping;
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public class AnimationClip : Motion
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public bool isLooping { get; set; }
        public WrapMode wrapMode { get; set; }
        public Bounds localBounds { get; set; }
        public bool empty => false;
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); m_Events.AddRange(value ?? new AnimationEvent[0]); } }
        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);
        public void SampleAnimation(GameObject go, float time) { }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
        public void ClearCurves() { }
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
        public int overridesCount => m_Overrides.Count;
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_FullPath, m_Tag;
        internal float m_Length, m_NormalizedTime, m_Speed;
        internal bool m_Loop;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Name || Animator.StringToHash(name) == m_FullPath;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public int fullPathHash => m_FullPath;
        [Obsolete] public int nameHash => m_FullPath;
        public int shortNameHash => m_Name;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public bool loop => m_Loop;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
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
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool isInitialized => runtimeAnimatorController != null;
        public bool hasBoundPlayables => runtimeAnimatorController != null;
        public bool isHuman => false;
        public int layerCount => m_Layers.Count;
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;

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
        public int parameterCount => parameters.Length;
        public AnimatorControllerParameter GetParameter(int index) => parameters[index];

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
        public bool GetBool(string name) => GetBool(Id(name));
        public bool GetBool(int id) => m_Values.TryGetValue(id, out var v) ? v is Trigger t ? t.set : v is bool b && b : Get(id, false);
        public void SetTrigger(string name) => m_Values[Id(name)] = new Trigger { set = true };
        public void SetTrigger(int id) => m_Values[id] = new Trigger { set = true };
        public void ResetTrigger(string name) => m_Values[Id(name)] = new Trigger { set = false };
        public void ResetTrigger(int id) => m_Values[id] = new Trigger { set = false };
        public bool IsParameterControlledByCurve(string name) => false;

        public int GetLayerIndex(string layerName)
        {
            int i = m_Layers.IndexOf(layerName);
            if (i < 0) { m_Layers.Add(layerName); i = m_Layers.Count - 1; }
            return i;
        }
        public string GetLayerName(int layerIndex) => layerIndex >= 0 && layerIndex < m_Layers.Count ? m_Layers[layerIndex] : "";
        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f;
        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;

        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(Id(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, 0f);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, 0f);
        public void Play(int stateNameHash, int layer, float normalizedTime) => m_States[Math.Max(layer, 0)] = (stateNameHash, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName, layer, fixedTime);
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer, fixedTimeOffset);
        public bool HasState(int layerIndex, int stateID) => true;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var (state, t) = m_States.TryGetValue(layerIndex, out var s) ? s : (0, 0f);
            return new AnimatorStateInfo { m_Name = state, m_FullPath = state, m_NormalizedTime = t, m_Length = 1f, m_Speed = speed };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public void Rebind() { m_Values.Clear(); m_States.Clear(); }
        public void WriteDefaultValues() { }
        public void Update(float deltaTime)
        {
            foreach (var k in m_States.Keys.ToList()) { var (s, t) = m_States[k]; m_States[k] = (s, t + deltaTime * speed); }
        }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public T GetBehaviour<T>() where T : StateMachineBehaviour => null;
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => new T[0];

        static void TickAll(float dt)
        {
            foreach (var a in s_Animators.ToArray())
            {
                if (a.m_Destroyed) { s_Animators.Remove(a); continue; }
                if (a.m_GameObject != null && a.isActiveAndEnabled) a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : dt);
            }
        }
    }

    public class Avatar : Object
    {
        public bool isValid => true;
        public bool isHuman => false;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float time { get; set; }
        public float normalizedTime { get => clip != null && clip.length > 0 ? time / clip.length : 0f; set => time = value * (clip?.length ?? 0f); }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip?.length ?? 0f;
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public bool isPlaying => m_States.Values.Any(s => s.enabled);
        public AnimationState this[string name] => m_States.TryGetValue(name, out var s) ? s : null;
        public int GetClipCount() => m_States.Count;
        public void AddClip(AnimationClip clip, string newName) => m_States[newName] = new AnimationState { clip = clip, name = newName };
        public void RemoveClip(string clipName) => m_States.Remove(clipName);
        public bool Play() => clip != null && Play(clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation)
        {
            if (!m_States.TryGetValue(animation, out var s)) { if (clip != null && clip.name == animation) AddClip(clip, animation); else return false; s = m_States[animation]; }
            foreach (var o in m_States.Values) o.enabled = false;
            s.enabled = true; s.time = 0f;
            return true;
        }
        public bool Play(string animation, PlayMode mode) => Play(animation);
        public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);
        public void Stop() { foreach (var s in m_States.Values) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { if (m_States.TryGetValue(name, out var s)) { s.enabled = false; s.time = 0f; } }
        public void Sample() { }
        public void Rewind() { foreach (var s in m_States.Values) s.time = 0f; }
        public bool IsPlaying(string name) => m_States.TryGetValue(name, out var s) && s.enabled;
        public System.Collections.IEnumerator GetEnumerator() => m_States.Values.ToList().GetEnumerator();
    }
}
