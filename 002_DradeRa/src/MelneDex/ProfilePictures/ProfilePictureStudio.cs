using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace MelneDex.ProfilePictures
{
    /// <summary>
    /// Profile-picture studio.
    ///
    /// Responsibilities:
    /// - frame the current champion in the capture camera (auto-frame + manual offsets),
    /// - bake a fixed lighting rig and a directional background,
    /// - toggle the style (none / toon / painterly) on the shown champion,
    /// - and render + save a square PNG.
    /// </summary>
    [ExecuteAlways]
    public class ProfilePictureStudio : MonoBehaviour
    {
        // Shader property IDs (hot path).
        static readonly int s_BaseMap = Shader.PropertyToID("_BaseMap");
        static readonly int s_MainTex = Shader.PropertyToID("_MainTex");
        static readonly int s_RimStrength = Shader.PropertyToID("_RimStrength");
        static readonly int s_RimColor = Shader.PropertyToID("_RimColor");
        static readonly int s_OutlineWidth = Shader.PropertyToID("_OutlineWidth");
        static readonly int s_OutlineColor = Shader.PropertyToID("_OutlineColor");

        // Texture property-name hints for finding a material's albedo when it exposes
        // neither _BaseMap nor _MainTex.
        static readonly string[] s_NonAlbedo = { "normal", "bump", "mask", "metallic", "smooth",
            "rough", "occlusion", "ao", "emission", "height", "detail", "specular" };
        static readonly string[] s_AlbedoHints = { "base", "main", "albedo", "diffuse", "color", "tex" };

        static readonly int s_TopId = Shader.PropertyToID("_ColorTop");
        static readonly int s_BottomId = Shader.PropertyToID("_ColorBottom");
        static readonly int s_AngleId = Shader.PropertyToID("_Angle");

        public enum StyleMode { None, Toon, Painterly }

        [Header("Scene references")]
        [SerializeField] Camera captureCamera;
        [SerializeField] ChampionPortraitRig rig;
        [SerializeField] ParticleSystem bokeh;
        [Tooltip("Renderer using the PPS_GradientBackground material (the world quad behind the champion).")]
        [SerializeField] Renderer gradientBackground;

        [Header("Selection")]
        [SerializeField] int championIndex;

        [Tooltip("How much of the square the champion fills when auto-framed (smaller = tighter crop).")]
        [SerializeField, Range(0.3f, 1.2f)] float framePadding = 0.75f;
        [Tooltip("Aim point up the champion's height (0 = center, 1 = top). ~0.8 = head & shoulders.")]
        [SerializeField, Range(0f, 1f)] float aimHeight = 0.78f;
        [Header("Camera (slider-controlled turntable)")]
        [Tooltip("When OFF, the tool stops moving the camera so you can position CaptureCamera yourself in the scene.")]
        [SerializeField] bool controlCamera = true;
        [SerializeField, Range(-50f, 50f)] float camPitch = 5f;
        [SerializeField, Range(-180f, 180f)] float camOrbit;
        [SerializeField] float camDistance = 3f;
        [SerializeField] Vector3 camTarget = new Vector3(0, 1.4f, 0);
        [Tooltip("Pan the framing left/right (screen space).")]
        [SerializeField, Range(-2f, 2f)] float camPanX;
        [Tooltip("Pan the framing up/down (screen space).")]
        [SerializeField, Range(-2f, 2f)] float camPanY;

        [Header("Lighting")]
        [SerializeField] Light keyLight;
        [SerializeField] Light fillLight;
        [SerializeField, Range(0f, 3f)] float lightIntensity = 1.7f;
        [Tooltip("Flat ambient fill so shadows aren't crushed to black.")]
        [SerializeField, Range(0f, 1f)] float ambient = 0.55f;
        [SerializeField] bool lightFollowsCamera = true;

        [Header("Output")]
        [Tooltip("Square edge length of the saved PNG, in pixels.")]
        [SerializeField] int outputSize = 512;
        [Tooltip("Project-relative folder to save into (created if missing).")]
        [SerializeField] string outputFolder = "Assets/ProfilePictures";
        [Tooltip("Anti-alias samples for the capture render texture (1/2/4/8).")]
        [SerializeField, Range(1, 8)] int msaa = 8;
        [Tooltip("If on, the file name is the champion name; otherwise a custom name is used.")]
        [SerializeField] bool nameFromChampion = true;
        [SerializeField] string customFileName = "profile";

        [Header("Style")]
        [SerializeField] StyleMode style = StyleMode.Painterly;
        [SerializeField] Material toonMaterial;
        [SerializeField] Material painterlyMaterial;
        [Tooltip("Toon rim-light strength. High values cause the white glow around the silhouette. 0 = none.")]
        [SerializeField, Range(0f, 1f)] float toonRimStrength = 0.1f;
        [SerializeField] Color toonRimColor = Color.white;

        [Header("Outline (works in ANY style, no material swap)")]
        [SerializeField] bool outlineEnabled = true;
        [Tooltip("Outline thickness — crank for a heavy ring.")]
        [SerializeField, Range(0f, 15f), UnityEngine.Serialization.FormerlySerializedAs("toonOutlineWidth")] float outlineWidth = 6f;
        [UnityEngine.Serialization.FormerlySerializedAs("toonOutlineColor")]
        [SerializeField] Color outlineColor = new Color(0.03f, 0.03f, 0.05f, 1f);
        [Tooltip("Optional; auto-created from the PPS/Outline shader if left empty.")]
        [SerializeField] Material outlineMaterial;

        [Header("Background controls")]
        [SerializeField] Color backgroundTop = new Color(0.18f, 0.78f, 0.93f);
        [SerializeField] Color backgroundBottom = new Color(0.22f, 0.45f, 0.95f);
        [SerializeField, Range(-180f, 180f)] float backgroundAngle;

        [Header("Particles")]
        [SerializeField] bool particlesEnabled = true;
        [SerializeField] ParticleStyle particleStyle = ParticleStyle.Flame;
        public enum ParticleStyle { Bokeh, Flame }
        [SerializeField] Color particleColor = new Color(1f, 0.6f, 0.2f, 1f);
        [SerializeField, Range(0.02f, 1f)] float particleSize = 0.25f;
        [SerializeField, Range(0, 300)] int particleAmount = 80;

        public ChampionPortraitRig Rig => rig;
        public Camera CaptureCamera => captureCamera;

        public int ChampionIndex
        {
            get => championIndex;
            set => championIndex = value;
        }

        public int OutputSize
        {
            get => outputSize;
            // The floor of 8 matches OnValidate and Capture, so the size never reaches zero or a
            // negative value.
            set => outputSize = Mathf.Max(8, value);
        }

        public string OutputFolder
        {
            get => outputFolder;
            set => outputFolder = value;
        }

        public StyleMode Style
        {
            get => style;
            set => style = value;
        }

        [Header("Animation / Pose")]
        [Tooltip("Name of the clip to pose the champion with. Empty = first clip / bind pose. Resolved per-champion so it also works in Capture All.")]
        [SerializeField] string animationClipName;
        [Tooltip("Normalized time within the clip (0..1) used as the captured pose.")]
        [SerializeField, Range(0f, 1f)] float animationTime;

        [Header("Framing")]
        [Tooltip("Yaw applied to the shown champion so its front faces the camera.")]
        [SerializeField, Range(-180f, 180f)] float championYaw;

        public string AnimationClipName
        {
            get => animationClipName;
            set => animationClipName = value;
        }

        public float AnimationTime
        {
            get => animationTime;
            set => animationTime = Mathf.Clamp01(value);
        }

        public float ChampionYaw
        {
            get => championYaw;
            // Setting the yaw applies it right away to the shown champion.
            set { championYaw = value; ApplyYaw(); }
        }

        public GameObject CurrentChampion => rig != null ? rig.Shown : null;

        void OnEnable() => ApplyChampion();

        /// <summary>
        /// Shows the selected champion, applies its yaw, and refreshes framing /
        /// lighting / background. Safe to call from the editor UI.
        /// </summary>
        public void ApplyChampion()
        {
            // The champion is shown before its yaw and framing are applied, so those apply to the
            // newly shown instance.
            if (rig != null) rig.Show(championIndex);
            ApplyYaw();
            UpdateCamera();
            ApplyLighting();
            ApplyBackground();
            ApplyParticles();
        }

        /// <summary>
        /// Toggles + restyles the particle effect. Bokeh is soft drifting motes;
        /// Flame rises and curls upward.
        /// </summary>
        public void ApplyParticles()
        {
            if (bokeh == null) return;
            // SetActive is called only on a change, which avoids redundant activation calls on
            // every refresh.
            if (bokeh.gameObject.activeSelf != particlesEnabled) bokeh.gameObject.SetActive(particlesEnabled);
            if (!particlesEnabled) return;

            if (particleStyle == ParticleStyle.Flame) ConfigureFlame();
            else ConfigureBokeh();

            // Soft round texture so particles are roundish, never square.
            var psr = bokeh.GetComponent<ParticleSystemRenderer>();
            if (psr != null && psr.sharedMaterial != null)
            {
                var dot = GetSoftDot();
                // Both property names are tried so URP and built-in particle shaders each get the
                // dot.
                if (psr.sharedMaterial.HasProperty(s_BaseMap)) psr.sharedMaterial.SetTexture(s_BaseMap, dot);
                if (psr.sharedMaterial.HasProperty(s_MainTex)) psr.sharedMaterial.SetTexture(s_MainTex, dot);
            }
            PositionParticles();
        }

        void ConfigureBokeh()
        {
            var main = bokeh.main;
            // World simulation space keeps emitted particles in place when the emitter is
            // repositioned.
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.loop = true;
            main.gravityModifier = 0f;
            main.startSpeed = 0.05f;
            main.startLifetime = 6f;
            main.startSize = new ParticleSystem.MinMaxCurve(particleSize * 0.3f, particleSize);
            main.startColor = particleColor;
            // Caps live particles at four times the amount, with a floor of 50. For example, 80
            // allows 320.
            main.maxParticles = Mathf.Max(50, particleAmount * 4);

            var emission = bokeh.emission;
            // Bokeh emits a quarter of particleAmount per second. For example, 80 gives 20/s over
            // a 6 s lifetime, about 120 alive. Mathf.Max keeps 0 from stopping emission entirely.
            emission.rateOverTime = Mathf.Max(1, particleAmount) / 4f;

            // Flame settings are switched off here because both styles share one particle system,
            // and they would otherwise carry over after switching back to Bokeh.
            var vol = bokeh.velocityOverLifetime; vol.enabled = false;
            var noise = bokeh.noise; noise.enabled = false;
            var sol = bokeh.sizeOverLifetime; sol.enabled = false;

            var col = bokeh.colorOverLifetime;
            col.enabled = true;
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                      new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(0.6f, 0.5f), new GradientAlphaKey(0f, 1f) });
            col.color = new ParticleSystem.MinMaxGradient(g);
        }

        void ConfigureFlame()
        {
            var main = bokeh.main;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.loop = true;
            main.startLifetime = new ParticleSystem.MinMaxCurve(1.2f, 2.8f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(0.05f, 0.2f);
            main.startSize = new ParticleSystem.MinMaxCurve(particleSize * 0.35f, particleSize);
            main.startColor = particleColor;
            // A negative gravity modifier makes particles rise on their own, on top of the
            // velocity push.
            main.gravityModifier = -0.12f; // gentle lift
            main.maxParticles = Mathf.Max(50, particleAmount * 4);

            var emission = bokeh.emission;
            // Flame emits the full amount per second. For example, 80 over a lifetime of up to 2.8
            // s gives at most about 224 alive, under the 320 cap.
            emission.rateOverTime = Mathf.Max(1, particleAmount);

            var vol = bokeh.velocityOverLifetime;
            vol.enabled = true;
            vol.space = ParticleSystemSimulationSpace.World;
            vol.x = new ParticleSystem.MinMaxCurve(0f, 0f);
            vol.y = new ParticleSystem.MinMaxCurve(0.25f, 0.6f); // strong upward push so flames climb
            vol.z = new ParticleSystem.MinMaxCurve(0f, 0f); // straight up — no wind

            var noise = bokeh.noise;
            noise.enabled = true;
            noise.strength = 0.25f; // controlled sway, not wild side-to-side
            noise.frequency = 0.6f;
            noise.scrollSpeed = 0.35f;

            var sol = bokeh.sizeOverLifetime;
            sol.enabled = true;
            // Flame: billow up, then pinch to a point at the tip.
            var sizeCurve = new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(0.2f, 1f), new Keyframe(1f, 0f));
            // The constant 1 multiplies the curve, so particle size follows the curve's 0.3 → 1 →
            // 0 shape exactly.
            sol.size = new ParticleSystem.MinMaxCurve(1f, sizeCurve);

            var col = bokeh.colorOverLifetime;
            col.enabled = true;
            // Alpha fades in fast and out slow so the flame solidifies before wisping away.
            var g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                      new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(1f, 0.2f), new GradientAlphaKey(0.85f, 0.6f), new GradientAlphaKey(0f, 1f) });
            col.color = new ParticleSystem.MinMaxGradient(g);
        }

        /// <summary>
        /// Advances the particle simulation by <paramref name="dt"/> seconds
        /// (clamped to 0.1 s per step).
        /// </summary>
        public void StepParticles(float dt)
        {
            if (bokeh == null || !particlesEnabled || !bokeh.gameObject.activeSelf) return;
            // restart false continues from the current state. The clamp to 0.1 s keeps a long
            // editor frame gap from jumping the simulation ahead.
            bokeh.Simulate(Mathf.Clamp(dt, 0f, 0.1f), true, false);
        }

        /// <summary>
        /// Pre-rolls the particle system so a capture is never frame 0: rising,
        /// drifting motes already exist and are fully formed when the picture is taken.
        /// </summary>
        public void WarmParticles(float seconds = 2.5f)
        {
            if (bokeh == null || !particlesEnabled || !bokeh.gameObject.activeSelf) return;
            bokeh.Simulate(seconds, true, true);
        }

        Texture2D _softDot;
        Texture2D GetSoftDot()
        {
            // The dot is built once and cached. DontSave keeps it out of the scene file.
            if (_softDot != null) return _softDot;

            const int size = 64;
            _softDot = new Texture2D(size, size, TextureFormat.RGBA32, false)
            {
                name = "PPS_SoftDot",
                hideFlags = HideFlags.DontSave,
                wrapMode = TextureWrapMode.Clamp
            };
            var center = new Vector2(size / 2f, size / 2f);
            var radius = size / 2f;
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    // Distance is measured from the pixel centre (+0.5) and normalized by the
                    // radius, so 1 marks the circle edge and the corners clamp to 0.
                    var dist = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), center) / radius;
                    var a = Mathf.Clamp01(1f - dist); // 1 at center, 0 at edge
                    // Squaring softens the edge. For example, halfway out (dist 0.5) gives alpha
                    // 0.25.
                    a = a * a; // smooth falloff
                    _softDot.SetPixel(x, y, new Color(1f, 1f, 1f, a));
                }
            _softDot.Apply();
            return _softDot;
        }

        void PositionParticles()
        {
            if (bokeh == null || captureCamera == null) return;

            GetFrameCorners(out var tl, out var tr, out var br, out var bl);
            var width = Vector3.Distance(tl, tr);
            var height = Vector3.Distance(tr, br);
            var subjectDistance = GetSubjectDistance();

            var shape = bokeh.shape;
            shape.shapeType = ParticleSystemShapeType.Box;
            shape.position = Vector3.zero;

            if (particleStyle == ParticleStyle.Flame)
            {
                // Centre of the frame, pulled a little toward the camera; world-aligned so
                // the flames rise straight up.
                var frameCenter = (tl + br) * 0.5f;
                var outward = (captureCamera.transform.position - frameCenter).normalized;
                // Both styles pull the emitter toward the camera by a fraction of the subject
                // distance, so particles sit partly in front of the champion.
                bokeh.transform.position = frameCenter + outward * (subjectDistance * 0.3f);
                // Identity rotation keeps the emitter box aligned with the world, so upward
                // velocity and negative gravity point straight up on screen.
                bokeh.transform.rotation = Quaternion.identity;
                // The box is 20% wider and taller than the visible frame, so particles also enter
                // from just outside the edges.
                shape.scale = new Vector3(width * 1.2f, height * 1.2f, subjectDistance * 0.5f);
                shape.rotation = Vector3.zero;
            }
            else
            {
                var center = (tl + br) * 0.5f;
                var towardCamera = (captureCamera.transform.position - center).normalized;
                bokeh.transform.position = center + towardCamera * (subjectDistance * 0.25f);
                // Bokeh's box turns with the camera so its face stays parallel to the frame.
                bokeh.transform.rotation = captureCamera.transform.rotation;
                shape.scale = new Vector3(width * 1.1f, height * 1.1f, subjectDistance * 0.6f);
                shape.rotation = Vector3.zero;
            }
        }

        /// <summary>Applies the authored yaw to the champion so its front faces the camera.</summary>
        void ApplyYaw()
        {
            var champ = CurrentChampion;
            // Sets localRotation, so the yaw is relative to the rig parent, and any existing X/Z
            // tilt on the champion is overwritten.
            if (champ != null) champ.transform.localRotation = Quaternion.Euler(0f, championYaw, 0f);
        }

        /// <summary>
        /// Positions the orbiting capture camera: a turntable around the champion with an
        /// elevation (pitch) so you can look down at the head/face, panned in screen space,
        /// then aims it along the turntable direction.
        ///
        /// When <c>controlCamera</c> is off this does nothing, so the camera can be
        /// positioned by hand in the scene.
        /// </summary>
        public void UpdateCamera()
        {
            if (captureCamera == null || !controlCamera) return;

            // Adding 180° means camOrbit 0 places the camera on the +Z side looking back along -Z
            // at the target. A positive pitch tilts the view downward.
            var rotation = Quaternion.Euler(camPitch, 180f + camOrbit, 0f);
            var forward = rotation * Vector3.forward;
            var right = rotation * Vector3.right;
            var up = rotation * Vector3.up;
            // Panning moves the target along the camera's own right and up axes, so the framing
            // shifts in screen space without changing the view angle.
            var target = camTarget + right * camPanX + up * camPanY;
            // Steps back from the panned target along the view direction. The 0.1 floor keeps the
            // camera from sitting on the target or flipping through it.
            captureCamera.transform.position = target - forward * Mathf.Max(0.1f, camDistance);
            captureCamera.transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// Applies the key + fill light intensity and the flat ambient level, and whether
        /// the key light tracks the camera.
        /// </summary>
        public void ApplyLighting()
        {
            if (keyLight != null)
            {
                keyLight.intensity = lightIntensity;
                if (lightFollowsCamera && captureCamera != null)
                    keyLight.transform.rotation = captureCamera.transform.rotation * Quaternion.Euler(25f, -25f, 0f);
            }
            // The fill stays at 45% of the key. For example, 1.7 gives a fill of 0.765.
            if (fillLight != null) fillLight.intensity = lightIntensity * 0.45f;

            // Flat ambient mode is needed for ambientLight to act as a single uniform colour.
            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientLight = new Color(ambient, ambient, ambient, 1f);
        }

        /// <summary>
        /// Pushes the gradient colors and angle to the background quad's material.
        /// </summary>
        public void ApplyBackground()
        {
            if (gradientBackground == null) return;
            // In play mode .material works on a per-renderer instance. In edit mode the shared
            // material is changed, so the material asset itself takes the new colours.
            var mat = Application.isPlaying ? gradientBackground.material : gradientBackground.sharedMaterial;
            if (mat == null) return;

            // Each property is guarded so a background material without it is left untouched
            // instead of failing.
            if (mat.HasProperty(s_TopId)) mat.SetColor(s_TopId, backgroundTop);
            if (mat.HasProperty(s_BottomId)) mat.SetColor(s_BottomId, backgroundBottom);
            if (mat.HasProperty(s_AngleId)) mat.SetFloat(s_AngleId, backgroundAngle);
        }

        /// <summary>
        /// Returns the Animator found under <paramref name="champ"/>, or null.
        /// </summary>
        public Animator GetAnimator(GameObject champ) => champ != null ? champ.GetComponentInChildren<Animator>(true) : null;

        /// <summary>
        /// Returns every distinct, non-null clip on the champion's Animator, or an empty
        /// array if there is no Animator/controller.
        /// </summary>
        public AnimationClip[] GetClips(GameObject champ)
        {
            var anim = GetAnimator(champ);
            var controller = anim != null ? anim.runtimeAnimatorController : null;
            if (controller == null) return System.Array.Empty<AnimationClip>();

            var seen = new HashSet<string>();
            var list = new List<AnimationClip>();
            foreach (var clip in controller.animationClips)
            {
                if (clip == null) continue;
                // Clips are deduplicated by name, since the same clip can appear in several
                // controller states.
                if (seen.Add(clip.name)) list.Add(clip);
            }
            // Ordinal sorting makes "first clip" stable, independent of the controller's internal
            // order.
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
            return list.ToArray();
        }

        /// <summary>
        /// Resolves the clip to use. Preference order:
        /// 1. A clip whose name exactly matches <c>animationClipName</c>.
        /// 2. A clip containing <c>animationClipName</c> (case-insensitive substring).
        /// 3. The first clip on the Animator (index 0).
        /// Returns null if the Animator has no clips or there is no Animator.
        /// </summary>
        public AnimationClip ResolveClip(GameObject champ)
        {
            var clips = GetClips(champ);
            if (clips.Length == 0) return null;

            if (!string.IsNullOrEmpty(animationClipName))
            {
                // The exact match is tried over all clips before any substring match, so "Idle"
                // cannot lose to an earlier "IdleBreak".
                foreach (var c in clips)
                    if (c.name == animationClipName) return c; // exact match

                foreach (var c in clips)
                    if (c.name.IndexOf(animationClipName, System.StringComparison.OrdinalIgnoreCase) >= 0) return c; // substring match
            }

            // Reached when the name is empty or nothing matches. The first clip in sorted order is
            // used.
            return clips[0];
        }

        /// <summary>Runtime-only fallback: poses a champion by sampling the resolved clip at the requested normalized time.</summary>
        void PoseRuntime(GameObject champ)
        {
            var clip = ResolveClip(champ);
            if (clip == null) return;

            var anim = GetAnimator(champ);
            // Sampling runs on the Animator's GameObject because the clip's curve paths are
            // relative to it. The champion root is used when there is no Animator.
            var root = anim != null ? anim.gameObject : champ;
            // animationTime is normalized, so it is scaled by the clip length. For example, 0.5 on
            // a 2 s clip samples at 1 s.
            clip.SampleAnimation(root, animationTime * clip.length);
        }

        /// <summary>
        /// Renders the champion + background into <paramref name="finalTarget"/> using
        /// the active style, and restores the camera's own render target afterward.
        /// </summary>
        public void RenderToTarget(RenderTexture finalTarget)
        {
            if (captureCamera == null || finalTarget == null) return;

            ApplyChampion();

            var champ = CurrentChampion;

            // Pose the champion with the requested clip.
            if (Application.isPlaying && champ != null) PoseRuntime(champ);

            List<MaterialSwap> swaps = null;
            if (style == StyleMode.Toon && champ != null) swaps = ApplyToon(champ);

            List<OutlineSwap> outlineSwaps = null;
            // Runs after ApplyToon so the outline pass is appended on top of whatever materials
            // the style put in place.
            if (outlineEnabled && champ != null) outlineSwaps = ApplyOutlineOverlay(champ);

            // The temporary texture uses the target's width for both sides, so the output is
            // always square.
            var size = finalTarget.width;

            var tempDesc = new RenderTextureDescriptor(size, size, RenderTextureFormat.ARGB32, 24)
            {
                msaaSamples = Mathf.Clamp(Mathf.ClosestPowerOfTwo(msaa), 1, 8),
                sRGB = true
            };
            var temp = RenderTexture.GetTemporary(tempDesc);

            var previous = captureCamera.targetTexture;
            // Restoring in the finally block keeps the camera, the temporary texture and the
            // champion's materials from staying swapped if rendering throws.
            try
            {
                captureCamera.targetTexture = temp;
                captureCamera.Render();

                if (style == StyleMode.Painterly && painterlyMaterial != null)
                    Graphics.Blit(temp, finalTarget, painterlyMaterial);
                else
                    Graphics.Blit(temp, finalTarget);
            }
            finally
            {
                captureCamera.targetTexture = previous;
                RenderTexture.ReleaseTemporary(temp);
                // Order matters: the outline swap recorded its originals after the toon swap, so
                // undoing it first puts the toon copies back. RestoreMaterials then destroys those
                // copies and reinstates the true originals. In the reverse order the toon copies
                // would be left on the renderers.
                if (outlineSwaps != null) RestoreOutline(outlineSwaps);
                if (swaps != null) RestoreMaterials(swaps);
            }
        }

        /// <summary>
        /// Renders the current champion at outputSize and saves it as a PNG.
        /// Returns the saved file path, or null on failure.
        /// </summary>
        public string Capture()
        {
            if (captureCamera == null)
            {
                Debug.LogError("[ProfilePictureStudio] No capture camera assigned.");
                return null;
            }

            // Clamped again here since outputSize can also be changed on the serialized field
            // directly.
            var size = Mathf.Max(8, outputSize);
            var finalTarget = RenderTexture.GetTemporary(size, size, 0, RenderTextureFormat.ARGB32);
            var previousActive = RenderTexture.active;
            Texture2D tex = null;

            try
            {
                ApplyParticles();
                // Simulate with restart resets the system and runs 2.5 s at once, so the capture
                // already shows formed, mid-life particles.
                WarmParticles();               // pre-roll so the flame is never frame 0
                RenderToTarget(finalTarget);
                // ReadPixels copies from RenderTexture.active, so the target has to be made active
                // before the read. The finally block restores the previous active texture.
                RenderTexture.active = finalTarget;

                tex = new Texture2D(size, size, TextureFormat.RGBA32, false);
                tex.ReadPixels(new Rect(0, 0, size, size), 0, 0);
                tex.Apply();
            }
            finally
            {
                RenderTexture.active = previousActive;
                RenderTexture.ReleaseTemporary(finalTarget);
            }

            if (tex == null) return null;

            var champ = CurrentChampion;
            var folder = ResolveFolder(outputFolder);
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(folder);
            // An existing file with the same name is overwritten by WriteAllBytes.
            var filename = (nameFromChampion && champ != null ? champ.name : customFileName) + ".png";
            var path = Path.Combine(folder, filename);

            var png = tex.EncodeToPNG();
            // The readback texture is encoded and destroyed before the file write.
            DestroyImmediateSafe(tex);
            File.WriteAllBytes(path, png);
            Debug.Log($"[ProfilePictureStudio] Saved {path} ({size}x{size}).");

            return path;
        }

        // --- Style helpers -----------------------------------------------

        struct MaterialSwap
        {
            public Renderer renderer;
            public Material[] originals;
        }

        List<MaterialSwap> ApplyToon(GameObject champ)
        {
            var list = new List<MaterialSwap>();
            if (toonMaterial == null)
            {
                Debug.LogWarning("[ProfilePictureStudio] Style is Toon but no toon material assigned; using raw materials.");
                return list;
            }

            var renderers = champ.GetComponentsInChildren<Renderer>(true);
            foreach (var r in renderers)
            {
                // sharedMaterials is read before the swap so the true originals can be put back.
                var originals = r.sharedMaterials;
                var swapped = new Material[originals.Length];
                for (int i = 0; i < originals.Length; i++)
                {
                    // One copy per material slot keeps each slot's own albedo. These copies are
                    // destroyed later by RestoreMaterials.
                    var mat = new Material(toonMaterial);
                    var tex = ExtractMainTexture(originals[i]);
                    if (tex != null)
                    {
                        if (mat.HasProperty(s_BaseMap)) mat.SetTexture(s_BaseMap, tex);
                        if (mat.HasProperty(s_MainTex)) mat.SetTexture(s_MainTex, tex);
                    }
                    if (mat.HasProperty(s_RimStrength)) mat.SetFloat(s_RimStrength, toonRimStrength);
                    if (mat.HasProperty(s_RimColor)) mat.SetColor(s_RimColor, toonRimColor);
                    swapped[i] = mat;
                }
                list.Add(new MaterialSwap { renderer = r, originals = originals });
                r.sharedMaterials = swapped;
            }
            return list;
        }

        static Texture ExtractMainTexture(Material src)
        {
            if (src == null) return null;

            // A texture property that exists but is empty falls through to the next candidate.
            if (src.HasProperty(s_BaseMap) && src.GetTexture(s_BaseMap) != null) return src.GetTexture(s_BaseMap);
            if (src.HasProperty(s_MainTex) && src.GetTexture(s_MainTex) != null) return src.GetTexture(s_MainTex);
            if (src.mainTexture != null) return src.mainTexture;

            // Fallback: scan properties for something that looks like an albedo.
            var names = src.GetTexturePropertyNames();
            Texture best = null;
            foreach (var name in names)
            {
                var tex = src.GetTexture(name);
                if (tex == null) continue;
                var lower = name.ToLowerInvariant();
                // Names containing a non-albedo hint are rejected before the albedo hints are
                // checked, so something like "detailAlbedo" never wins.
                if (IsNonAlbedo(lower)) continue;
                // The first acceptable texture is remembered in case no name contains an albedo
                // hint.
                if (best == null) best = tex;
                foreach (var hint in s_AlbedoHints)
                    if (lower.Contains(hint)) return tex;
            }
            if (best != null) return best;

            // Last resort: any non-null texture.
            foreach (var name in names)
            {
                var tex = src.GetTexture(name);
                if (tex != null) return tex;
            }
            return null;
        }

        static bool IsNonAlbedo(string lowerName)
        {
            foreach (var bad in s_NonAlbedo)
                if (lowerName.Contains(bad)) return true;
            return false;
        }

        void RestoreMaterials(List<MaterialSwap> swaps)
        {
            foreach (var s in swaps)
            {
                if (s.renderer == null) continue;
                // The current shared materials are the per-slot toon copies made in ApplyToon, so
                // they are destroyed before the originals go back. This relies on any outline
                // overlay having been removed first.
                foreach (var m in s.renderer.sharedMaterials) DestroyImmediateSafe(m);
                s.renderer.sharedMaterials = s.originals;
            }
        }

        // --- Outline (style-independent, material-swap free) ----------------

        struct OutlineSwap
        {
            public Renderer renderer;
            public Material[] originals;
            public Material added;
        }

        Material _outlineMatRuntime;

        Material GetOutlineMaterial()
        {
            // An assigned material takes precedence. Otherwise a single DontSave instance is built
            // from the shader once and reused. Null is returned if the shader is not found, and
            // the overlay is then skipped.
            if (outlineMaterial != null) return outlineMaterial;
            if (_outlineMatRuntime == null)
            {
                var shader = Shader.Find("PPS/Outline");
                if (shader != null) _outlineMatRuntime = new Material(shader) { hideFlags = HideFlags.DontSave };
            }
            return _outlineMatRuntime;
        }

        /// <summary>
        /// Appends the outline material as an extra pass on every mesh renderer so the
        /// solid outline shows in ANY style. The toon/painterly material swap is untouched.
        /// </summary>
        List<OutlineSwap> ApplyOutlineOverlay(GameObject champ)
        {
            var list = new List<OutlineSwap>();
            var mat = GetOutlineMaterial();
            if (mat == null) return list;

            foreach (var r in champ.GetComponentsInChildren<Renderer>(true))
            {
                // Only mesh and skinned-mesh renderers get the outline, so particle and other
                // renderers under the champion are left alone.
                if (!(r is MeshRenderer || r is SkinnedMeshRenderer)) continue;

                var originals = r.sharedMaterials;
                // A copy per renderer carries the current width and colour. The copy is destroyed
                // in RestoreOutline.
                var extra = new Material(mat);
                if (extra.HasProperty(s_OutlineWidth)) extra.SetFloat(s_OutlineWidth, outlineWidth);
                if (extra.HasProperty(s_OutlineColor)) extra.SetColor(s_OutlineColor, outlineColor);

                // The outline is appended as one extra slot past the original materials, so the
                // existing slots and their order stay as they were.
                var combined = new Material[originals.Length + 1];
                System.Array.Copy(originals, combined, originals.Length);
                combined[originals.Length] = extra;

                list.Add(new OutlineSwap { renderer = r, originals = originals, added = extra });
                r.sharedMaterials = combined;
            }
            return list;
        }

        void RestoreOutline(List<OutlineSwap> list)
        {
            foreach (var s in list)
            {
                if (s.renderer == null) continue;
                s.renderer.sharedMaterials = s.originals;
                DestroyImmediateSafe(s.added);
            }
        }

        // --- Misc helpers -------------------------------------------------

        static string ResolveFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder)) folder = "Assets/ProfilePictures";
            if (Path.IsPathRooted(folder)) return folder;
            // Relative folders resolve from the project root, which is the parent of the Assets
            // folder, not from the working directory.
            return Path.GetFullPath(Path.Combine(Directory.GetParent(Application.dataPath).FullName, folder));
        }

        static void DestroyImmediateSafe(Object o)
        {
            if (o == null) return;
            // Destroy is used in play mode. Edit mode uses DestroyImmediate because Destroy is not
            // allowed there.
            if (Application.isPlaying) Destroy(o);
            else DestroyImmediate(o);
        }

        void OnValidate()
        {
            outputSize = Mathf.Max(8, outputSize);
            // Pulls the index back inside the roster. An empty roster gives 0.
            if (rig != null && championIndex >= rig.Count) championIndex = Mathf.Max(0, rig.Count - 1);
        }

        // --- Editor framing: corner gizmo around the champion ---

        /// <summary>
        /// World distance from the camera to the subject/framing plane (passes
        /// through the camera-orbit target).
        /// </summary>
        public float GetSubjectDistance()
        {
            // This is the camera distance with a 0.2 floor, not a measured distance to the mesh,
            // so it matches the framing plane even while controlCamera is off.
            return Mathf.Max(0.2f, camDistance);
        }

        /// <summary>
        /// World-space corners where the capture camera's FOV rays meet the
        /// subject plane: tl/tr across the top, br/bl along the bottom.
        /// The square uses the camera's vertical FOV on both axes.
        /// </summary>
        public void GetFrameCorners(out Vector3 tl, out Vector3 tr, out Vector3 br, out Vector3 bl)
        {
            var cam = captureCamera.transform;
            var distance = GetSubjectDistance();
            // Half the frame edge at the subject plane. For example, distance 3 and fov 60° give 3
            // * tan 30° ≈ 1.73, so the square is about 3.46 units across. The vertical FOV is used
            // on both axes, which matches the square output.
            var halfExtent = distance * Mathf.Tan(captureCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            var center = cam.position + cam.forward * distance;
            var up = cam.up * halfExtent;
            var right = cam.right * halfExtent;
            tl = center - right + up;
            tr = center + right + up;
            br = center + right - up;
            bl = center - right - up;
        }

        /// <summary>
        /// World-space bounds of the visible (enabled) mesh/skinned-mesh renderers
        /// currently shown under the rig. Returns false if nothing is rendering.
        /// </summary>
        public bool TryGetChampionBounds(out Bounds bounds)
        {
            bounds = default;
            var champ = CurrentChampion;
            if (champ == null) return false;

            var renderers = champ.GetComponentsInChildren<Renderer>(true);
            var found = false;
            foreach (var r in renderers)
            {
                if (!(r is MeshRenderer || r is SkinnedMeshRenderer)) continue;
                // Disabled or inactive renderers are excluded, so the bounds cover only what the
                // camera will actually draw.
                if (!r.enabled || !r.gameObject.activeInHierarchy) continue;
                // Zero-size bounds are skipped so an empty renderer does not stretch the
                // encapsulated box toward its position.
                if (r.bounds.size == Vector3.zero) continue;

                // The first valid bounds seed the box. Encapsulating into the default box would
                // always include the world origin.
                if (!found)
                {
                    bounds = r.bounds;
                    found = true;
                }
                else
                {
                    bounds.Encapsulate(r.bounds);
                }
            }
            return found;
        }

        /// <summary>
        /// Aims + zooms the capture camera (turntable) on the shown champion's bounds so
        /// its height fills the square frame at <see cref="framePadding"/>.
        /// The champion's yaw is applied first, then the bounds are read. Aims at a point
        /// <see cref="aimHeight"/> up the body, clears the framing pan, then repositions the camera.
        /// </summary>
        public void FrameChampion()
        {
            if (captureCamera == null) return;
            if (rig != null) rig.Show(championIndex);
            ApplyYaw();

            if (!TryGetChampionBounds(out var b))
            {
                // With no visible bounds the camera is still refreshed from the current sliders,
                // and the target is left unchanged.
                UpdateCamera();
                return;
            }

            // Aim at a point up the body (aimHeight 0 = center, 1 = top) so the default
            // framing is head & shoulders rather than the whole figure from the feet.
            var height = Mathf.Max(0.05f, b.size.y);
            // Only Y moves up the body. X and Z stay at the bounds centre, so the turntable still
            // orbits the middle of the figure. For example, min.y 0, height 2 and aimHeight 0.78
            // aim at y 1.56.
            camTarget = new Vector3(b.center.x, b.min.y + height * aimHeight, b.center.z);
            // The pan is cleared so the new aim point is at the centre of the frame.
            camPanX = 0f;
            camPanY = 0f;

            var halfFov = captureCamera.fieldOfView * 0.5f * Mathf.Deg2Rad;
            // Solves tan(halfFov) = (height / 2) / (distance * framePadding). For example, height
            // 2, fov 60° (tan 30° ≈ 0.577) and padding 0.75 give 1 / (0.75 * 0.577) ≈ 2.31. A
            // smaller padding pushes the camera further out. The 0.0001 floor avoids a division by
            // zero.
            camDistance = height * 0.5f / Mathf.Max(0.0001f, framePadding * Mathf.Tan(halfFov));

            UpdateCamera();
            ApplyLighting();
            ApplyParticles();
        }

        void OnDrawGizmos()
        {
            if (captureCamera == null) return;

            GetFrameCorners(out var tl, out var tr, out var br, out var bl);
            Gizmos.color = new Color(1f, 0.85f, 0.2f, 1f);
            Gizmos.DrawLine(tl, tr);
            Gizmos.DrawLine(tr, br);
            Gizmos.DrawLine(br, bl);
            Gizmos.DrawLine(bl, tl);

            Gizmos.color = new Color(1f, 0.85f, 0.2f, 0.3f);
            var camPos = captureCamera.transform.position;
            Gizmos.DrawLine(camPos, tl);
            Gizmos.DrawLine(camPos, tr);
            Gizmos.DrawLine(camPos, br);
            Gizmos.DrawLine(camPos, bl);
        }
    }
}
