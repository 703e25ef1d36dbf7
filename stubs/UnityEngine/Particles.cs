// Stand-in for Unity's ParticleSystem: no particles are simulated or drawn. The system keeps its module settings (modules
// are views onto the system, as in Unity), plays and stops on the frame loop (time advances, a non-looping system stops
// after its duration) and counts the particles it was asked to emit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19, SpriteRenderer = 20 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
    }

    public sealed class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> s_Systems = new List<ParticleSystem>();
        static bool s_Hooked;
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
        bool m_Playing, m_Paused, m_Emitting;
        int m_Count;

        public ParticleSystem() { if (!s_Hooked) { s_Hooked = true; FrameLoop.EngineUpdate += TickAll; } s_Systems.Add(this); }

        internal T Get<T>(string key, T def) => m_Values.TryGetValue(key, out var v) && v is T t ? t : def;
        internal void Set(string key, object value) => m_Values[key] = value;

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { mode = ParticleSystemCurveMode.TwoCurves; curveMultiplier = multiplier; curveMin = min; curveMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) { this.s = s; }
            public float duration { get => s.Get("main.duration", 5f); set => s.Set("main.duration", value); }
            public bool loop { get => s.Get("main.loop", true); set => s.Set("main.loop", value); }
            public bool prewarm { get => s.Get("main.prewarm", false); set => s.Set("main.prewarm", value); }
            public bool playOnAwake { get => s.Get("main.playOnAwake", true); set => s.Set("main.playOnAwake", value); }
            public MinMaxCurve startDelay { get => s.Get("main.startDelay", new MinMaxCurve(0f)); set => s.Set("main.startDelay", value); }
            public float startDelayMultiplier { get => startDelay.constantMax; set { var c = startDelay; c.constantMax = value; startDelay = c; } }
            public float startLifetimeMultiplier { get => startLifetime.constantMax; set { var c = startLifetime; c.constantMax = value; startLifetime = c; } }
            public MinMaxCurve startLifetime { get => s.Get("main.startLifetime", new MinMaxCurve(5f)); set => s.Set("main.startLifetime", value); }
            public MinMaxCurve startSpeed { get => s.Get("main.startSpeed", new MinMaxCurve(5f)); set => s.Set("main.startSpeed", value); }
            public MinMaxCurve startSize { get => s.Get("main.startSize", new MinMaxCurve(1f)); set => s.Set("main.startSize", value); }
            public float startSizeMultiplier { get => startSize.constantMax; set { var c = startSize; c.constantMax = value; startSize = c; } }
            public MinMaxCurve startRotation { get => s.Get("main.startRotation", new MinMaxCurve(0f)); set => s.Set("main.startRotation", value); }
            public MinMaxGradient startColor { get => s.Get("main.startColor", new MinMaxGradient(Color.white)); set => s.Set("main.startColor", value); }
            public MinMaxCurve gravityModifier { get => s.Get("main.gravityModifier", new MinMaxCurve(0f)); set => s.Set("main.gravityModifier", value); }
            public ParticleSystemSimulationSpace simulationSpace { get => s.Get("main.simulationSpace", ParticleSystemSimulationSpace.Local); set => s.Set("main.simulationSpace", value); }
            public Transform customSimulationSpace { get => s.Get<Transform>("main.customSimulationSpace", null); set => s.Set("main.customSimulationSpace", value); }
            public float simulationSpeed { get => s.Get("main.simulationSpeed", 1f); set => s.Set("main.simulationSpeed", value); }
            public bool useUnscaledTime { get => s.Get("main.useUnscaledTime", false); set => s.Set("main.useUnscaledTime", value); }
            public ParticleSystemScalingMode scalingMode { get => s.Get("main.scalingMode", ParticleSystemScalingMode.Local); set => s.Set("main.scalingMode", value); }
            public int maxParticles { get => s.Get("main.maxParticles", 1000); set => s.Set("main.maxParticles", value); }
            public ParticleSystemStopAction stopAction { get => s.Get("main.stopAction", ParticleSystemStopAction.None); set => s.Set("main.stopAction", value); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("emission.enabled", true); set => s.Set("emission.enabled", value); }
            public MinMaxCurve rateOverTime { get => s.Get("emission.rateOverTime", new MinMaxCurve(10f)); set => s.Set("emission.rateOverTime", value); }
            public MinMaxCurve rateOverDistance { get => s.Get("emission.rateOverDistance", new MinMaxCurve(0f)); set => s.Set("emission.rateOverDistance", value); }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("shape.enabled", true); set => s.Set("shape.enabled", value); }
            public ParticleSystemShapeType shapeType { get => s.Get("shape.shapeType", ParticleSystemShapeType.Cone); set => s.Set("shape.shapeType", value); }
            public float radius { get => s.Get("shape.radius", 1f); set => s.Set("shape.radius", value); }
            public float angle { get => s.Get("shape.angle", 25f); set => s.Set("shape.angle", value); }
            public Vector3 position { get => s.Get("shape.position", Vector3.zero); set => s.Set("shape.position", value); }
            public Vector3 rotation { get => s.Get("shape.rotation", Vector3.zero); set => s.Set("shape.rotation", value); }
            public Vector3 scale { get => s.Get("shape.scale", Vector3.one); set => s.Set("shape.scale", value); }
        }

        public struct NoiseModule
        {
            readonly ParticleSystem s;
            internal NoiseModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("noise.enabled", false); set => s.Set("noise.enabled", value); }
            public MinMaxCurve strength { get => s.Get("noise.strength", new MinMaxCurve(1f)); set => s.Set("noise.strength", value); }
            public float frequency { get => s.Get("noise.frequency", 0.5f); set => s.Set("noise.frequency", value); }
            public MinMaxCurve scrollSpeed { get => s.Get("noise.scrollSpeed", new MinMaxCurve(0f)); set => s.Set("noise.scrollSpeed", value); }
            public int octaveCount { get => s.Get("noise.octaveCount", 1); set => s.Set("noise.octaveCount", value); }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem s;
            internal VelocityOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("vol.enabled", false); set => s.Set("vol.enabled", value); }
            public ParticleSystemSimulationSpace space { get => s.Get("vol.space", ParticleSystemSimulationSpace.Local); set => s.Set("vol.space", value); }
            public MinMaxCurve x { get => s.Get("vol.x", new MinMaxCurve(0f)); set => s.Set("vol.x", value); }
            public MinMaxCurve y { get => s.Get("vol.y", new MinMaxCurve(0f)); set => s.Set("vol.y", value); }
            public MinMaxCurve z { get => s.Get("vol.z", new MinMaxCurve(0f)); set => s.Set("vol.z", value); }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem s;
            internal ColorOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("col.enabled", false); set => s.Set("col.enabled", value); }
            public MinMaxGradient color { get => s.Get("col.color", new MinMaxGradient(Color.white)); set => s.Set("col.color", value); }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem s;
            internal SizeOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("sol.enabled", false); set => s.Set("sol.enabled", value); }
            public MinMaxCurve size { get => s.Get("sol.size", new MinMaxCurve(1f)); set => s.Set("sol.size", value); }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public bool applyShapeToPosition { get; set; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public NoiseModule noise => new NoiseModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public float time { get; set; }

        IEnumerable<ParticleSystem> Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Family(withChildren)) { if (!p.m_Playing) p.time = 0f; p.m_Playing = true; p.m_Paused = false; p.m_Emitting = true; } }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var p in Family(withChildren))
            {
                p.m_Playing = false; p.m_Paused = false; p.m_Emitting = false; p.time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.m_Count = 0;
            }
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) p.m_Count = 0; }
        public void Emit(int count) => m_Count = Math.Min(main.maxParticles, m_Count + Math.Max(0, count));
        public void Emit(EmitParams emitParams, int count) => Emit(count);
        public void Simulate(float t) => Simulate(t, true, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var p in Family(withChildren)) { if (restart) p.time = 0f; p.Advance(t); p.m_Paused = true; }
        }

        void Advance(float dt)
        {
            var m = main;
            dt *= m.simulationSpeed;
            time += dt;
            if (m_Emitting && emission.enabled) m_Count = Math.Min(m.maxParticles, m_Count + (int)Math.Ceiling(emission.rateOverTime.constantMax * dt));
            if (!m.loop && time >= m.duration)
            {
                m_Emitting = false; m_Playing = false; m_Count = 0; time = m.duration;
                if (m.stopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
                else if (m.stopAction == ParticleSystemStopAction.Destroy) Object.Destroy(gameObject);
                else if (m.stopAction == ParticleSystemStopAction.Callback) gameObject.SendMessage("OnParticleSystemStopped", SendMessageOptions.DontRequireReceiver);
            }
            else if (m.loop && m.duration > 0f) time %= m.duration;
        }

        static void TickAll(float dt)
        {
            foreach (var p in s_Systems.ToArray())
            {
                if (p.m_Destroyed) { s_Systems.Remove(p); continue; }
                if (p.m_GameObject == null || !p.m_GameObject.activeInHierarchy || !p.m_Playing || p.m_Paused) continue;
                p.Advance(p.main.useUnscaledTime ? Time.unscaledDeltaTime : dt);
            }
        }
    }
}
