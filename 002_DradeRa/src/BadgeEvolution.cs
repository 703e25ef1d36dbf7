/*
 * Drives a badge from one look to another by filling a single DOTween sequence with tweens, each
 * of which advances its own 0–1 progress and writes into shared fields: charge, release, pop,
 * glow, glow fade, glint and per-size wing states. ApplyCircle, ApplyFlash and ApplyWings then
 * fold those fields into the circle's scale, the visual's Flash and the wing poses, so overlapping
 * steps blend instead of overwriting each other. Rest poses of the circle and wing roots are
 * captured the first time a step poses them, and ResetToRest writes them back along with the badge
 * root and ring.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UI = UnityEngine.UI;

/// <summary>Plays the badge evolution on a BadgeVisual as a DOTween sequence built from BadgeEvolutionTimeline. The wings fly out from the circle. The badge then charges, trembles and glows, and the look morphs. A whoosh swaps to the new wings, and a burst follows. The new wings spring back in while an optional ring (point _ring at the ring image sibling) and a glint play. Rest poses are captured on the first pose, so the badge can always be snapped back. _energy dials calm (0) to punchy (1).</summary>
[RequireComponent(typeof(BadgeVisual))]
public class BadgeEvolution : MonoBehaviour
{
    private const int MAX_WING_SIZE = 3;
    /// <summary>
    /// Fractions of their step at which Envelope stops rising and starts falling.
    /// </summary>
    private const float POP_PEAK_AT = 0.15f;
    /// <summary>
    /// Share of the burst over which the charge swell eases away; it is also the upper end of Pop.
    /// </summary>
    private const float RELEASE_SHARE = 0.2f;
    private const float GLINT_PEAK_AT = 0.3f;
    private const float GLINT_FLASH = 0.35f;
    /// <summary>
    /// The tremble builds quadratically until 90% of its step, then fades linearly to zero over the
    /// last 10%.
    /// </summary>
    private const float TREMBLE_CUT_AT = 0.9f;
    /// <summary>
    /// Noise advance per second of tremble step time, which sets how fast the shake jitters.
    /// </summary>
    private const float TREMBLE_FREQUENCY = 22f;
    /// <summary>
    /// Ring scale runs from 0.6 to 2.2 times its rest scale; RING_FROM also multiplies the
    /// overshoot given to the wings-out ease.
    /// </summary>
    private const float RING_FROM = 0.6f;
    private const float RING_TO = 2.2f;
    private const float RING_ALPHA = 0.8f;
    /// <summary>
    /// Point on the new badge's outer gradient that tints the ring.
    /// </summary>
    private const float RING_COLOR_AT = 0.35f;
    /// <summary>
    /// Extra sent amount, in the same units as WingState.sent, that the new wings bob outward
    /// during the glint.
    /// </summary>
    private const float FLUTTER = 0.08f;
    [SerializeField] private BadgeVisual _visual;
    [Tooltip("Whole evolution in seconds; the timeline is fractions of it")]
    [SerializeField] private float _duration = 2f;
    [Range(0f, 1f)]
    [SerializeField]
    [Tooltip("0 = calm, 1 = punchy: charge, tremble, overshoot, flash and pop together")]
    private float _energy = 0.35f;
    [Tooltip("How far the wings fly out from the circle, in the badge's local units")]
    [SerializeField] private float _sendDistance = 120f;
    [Tooltip("Degrees the wings turn while sent out; 0 keeps them straight")]
    [SerializeField] private float _sendTilt;
    [SerializeField] private BadgeEvolutionTimeline _timeline = new BadgeEvolutionTimeline();
    [Tooltip("Wing size when fully sent out")]
    [SerializeField] private float _sendScale = 1.15f;
    [Tooltip("Ease of the old wings flying out")]
    [SerializeField] private Ease _foldEase = Ease.OutCubic;
    [Tooltip("Ease of the new wings flying back in; an overshooting ease snaps them into place")]
    [SerializeField] private Ease _springEase = Ease.OutBack;
    [SerializeField] private Ease _morphEase = Ease.InOutSine;
    [Tooltip("Optional ring image on the badge (e.g. the sonar ring sprite), hidden at rest; tinted with the new badge's wing outline")]
    [SerializeField] private UI.Image _ring;

    /// <summary>
    /// Rest poses keyed by transform; Build clears them after ResetToRest, so they are recaptured
    /// from the restored pose.
    /// </summary>
    private readonly Dictionary<Transform, Pose> _rest = new Dictionary<Transform, Pose>();
    /// <summary>
    /// Reused buffer that GetWingRoots fills on each PoseWings call.
    /// </summary>
    private readonly List<Transform> _roots = new List<Transform>();
    /// <summary>
    /// Indexed directly by wing size; slot 0 (no wings) exists but ApplyWings never poses it.
    /// </summary>
    private readonly WingState[] _wings = new WingState[MAX_WING_SIZE + 1];
    /// <summary>
    /// Unlike the poses in _rest, the badge root's rest is captured only on the first Build and
    /// never refreshed.
    /// </summary>
    private Vector3 _badgeRestScale;
    private Vector3 _badgeRestPosition;
    private bool _badgeRestCaptured;
    private Sequence _playing;
    private bool _calm;
    private int _fromSize;
    private int _toSize;
    /// <summary>
    /// False until the whoosh fires; it picks which wing size is visible and whose alpha reaches
    /// the visual.
    /// </summary>
    private bool _swapped;
    /// <summary>
    /// Progress values written by separate tweens and combined by ApplyCircle and ApplyFlash; Build
    /// zeroes them all.
    /// </summary>
    private float _charge;
    private float _release;
    private float _pop;
    private float _glow;
    private float _glowFade;
    private float _glint;
    private Color _ringColor = Color.white;
    private Vector3 _ringRestScale = Vector3.one;
    private bool _ringRestCaptured;

    /// <summary>The badge being evolved (assign, or it's found on the same object).</summary>
    public BadgeVisual Visual => _visual;
    /// <summary>Length of one evolution in seconds.</summary>
    public float Duration => _duration;
    /// <summary>True while an evolution is playing.</summary>
    public bool IsPlaying => _playing != null && _playing.IsActive() && _playing.IsPlaying();

    /// <summary>Strengths lerped by energy from calm (0.04 charge, 0.5 tremble, 0 overshoot, 0.4 flash, 0.05 pop) to punchy (0.14, 6, 3, 1, 0.2).</summary>
    public float Charge => Mathf.Lerp(0.04f, 0.14f, Energy);
    /// <summary>
    /// At the default energy 0.35 these give Charge 0.075, Tremble 2.425, Overshoot 1.05, FlashPeak
    /// 0.61 and Pop 0.1025.
    /// </summary>
    public float Tremble => Mathf.Lerp(0.5f, 6f, Energy);
    public float Overshoot => Mathf.Lerp(0f, 3f, Energy);
    public float FlashPeak => Mathf.Lerp(0.4f, 1f, Energy);
    public float Pop => Mathf.Lerp(0.05f, RELEASE_SHARE, Energy);
    float Energy => _calm ? 0f : _energy;
    int VisibleSize => _swapped ? _toSize : _fromSize;

    void Awake()
    {
        if (_visual == null) { _visual = GetComponent<BadgeVisual>(); }
        // Keeps the ring invisible until a ring step shows it.
        HideRing();
    }

    void OnDisable() { Stop(); }

    /// <summary>Morph from→to and play to the end; kills a running evolution. Callers decide what to save.</summary>
    public Sequence Play(BadgeVisualSO from, BadgeVisualSO to)
    {
        Stop();
        // SetUpdate(true) runs the sequence on unscaled time, and SetLink kills it when this
        // GameObject is destroyed.
        _playing = Build(from, to).SetUpdate(true).SetLink(gameObject);
        return _playing;
    }

    /// <summary>Stop a running evolution and return the badge to rest.</summary>
    public void Stop()
    {
        if (_playing != null)
        {
            _playing.Kill();
            _playing = null;
        }
        ResetToRest();
    }

    /// <summary>Evolution sequence from→to: wings out, charge, tremble, glow, morph, whoosh swap and burst, plus ring and glint unless calm (calm also drops the energy to 0); finish applies the new badge at the end. Append your own timeScale, OnComplete etc.</summary>
    public Sequence Build(BadgeVisualSO from, BadgeVisualSO to, bool finish = true, bool calm = false)
    {
        _calm = calm;
        if (_visual == null) { _visual = GetComponent<BadgeVisual>(); }
        // Restoring the previous run's poses before forgetting them means the new rest poses are
        // captured from rest, not from a mid-animation frame.
        ResetToRest();
        _rest.Clear();
        var badge = _visual.transform;
        if (!_badgeRestCaptured)
        {
            _badgeRestScale = badge.localScale;
            _badgeRestPosition = badge.localPosition;
            _badgeRestCaptured = true;
        }
        // The visual starts fully on the old look, and BeginMorph readies the blend that the morph
        // step drives through Morph.
        _visual.Apply(from);
        _visual.BeginMorph(to);
        _fromSize = BadgeVisual.SizeOf(from);
        _toSize = BadgeVisual.SizeOf(to);
        _swapped = false;
        // Every wing slot starts at rest: sent 0, scale 1, alpha 1, no flutter.
        for (int size = 0; size < _wings.Length; size++) { _wings[size] = WingState.AtRest; }
        _charge = _release = _pop = _glow = _glowFade = _glint = 0f;
        _ringColor = RingColorOf(to);
        var timeline = _timeline;
        var sequence = DOTween.Sequence();

        // Each step is placed at its own start time, so steps may overlap freely and compose
        // through the shared fields.
        InsertWingsOut(sequence, timeline.wingsOut);
        Insert(sequence, timeline.charge, Ease.InOutSine, 0f, value => { _charge = value; ApplyCircle(); });
        Insert(sequence, timeline.tremble, Ease.Linear, 0f, value => ApplyTremble(value, timeline.tremble));
        Insert(sequence, timeline.glow, Ease.InQuad, 0f, value => { _glow = value; ApplyFlash(); });
        Insert(sequence, timeline.morph, _morphEase, 0f, value => _visual.Morph = value);
        InsertWhoosh(sequence, timeline.whoosh);
        // The burst tween is linear so each of its curves applies its own ease to the raw
        // progress.
        Insert(sequence, timeline.burst, Ease.Linear, 0f, value =>
        {
            // Example: at burst progress 0.1 the release input is 0.5 and OutQuad gives 0.75, so
            // three quarters of the charge swell is gone.
            _release = DOVirtual.EasedValue(0f, 1f, Mathf.Clamp01(value / RELEASE_SHARE), Ease.OutQuad);
            // Pop peaks at 15% of the burst and falls with OutBack, so it dips below 0 before
            // settling and briefly shrinks the circle under its rest size.
            _pop = Envelope(value, POP_PEAK_AT, Ease.OutQuad, Ease.OutBack, Overshoot);
            _glowFade = DOVirtual.EasedValue(0f, 1f, value, Ease.OutExpo);
            ApplyCircle();
            ApplyFlash();
        });
        // Calm builds skip the ring and glint, so the ring stays hidden and Flash comes from the
        // glow alone.
        if (!calm)
        {
            Insert(sequence, timeline.ring, Ease.Linear, 0f, ApplyRing);
            InsertGlint(sequence, timeline.glint);
        }
        // Without finish, nothing applies the new badge or restores rest when the sequence ends.
        if (finish) { sequence.AppendCallback(() => Finish(to)); }
        return sequence;
    }

    void InsertWingsOut(Sequence sequence, BadgeStep step)
    {
        // Nothing flies out when the old badge has no wings.
        if (_fromSize == 0) { return; }
        // Held in a local so the closure keeps this build's size.
        int size = _fromSize;
        Insert(sequence, step, _foldEase, Overshoot * RING_FROM, value =>
        {
            _wings[size].sent = value;
            _wings[size].scale = Mathf.LerpUnclamped(1f, _sendScale, value);
            // The wings fade faster than they travel: at progress 0.5 alpha is 0.4, and it reaches
            // 0 at about 0.83.
            _wings[size].alpha = 1f - Mathf.Clamp01(value * 1.2f);
            ApplyWings(size);
        });
    }

    void InsertWhoosh(Sequence sequence, BadgeStep step)
    {
        // A near-instant tween that reports a value below 1 until it completes, so the swap flips
        // exactly at the whoosh start.
        sequence.Insert(StartOf(step), DOTween.To(() => 0f, value => SetSwapped(value >= 1f), 1f, 0.0001f));
        if (_toSize == 0) { return; }
        int size = _toSize;
        Insert(sequence, step, _springEase, Overshoot, value =>
        {
            // Updates before the swap are ignored, so the new wings keep the sent-out pose
            // SetSwapped gave them.
            if (!_swapped) { return; }
            _wings[size].sent = 1f - value;
            _wings[size].scale = Mathf.LerpUnclamped(_sendScale, 1f, value);
            // New wings are fully opaque after the first third of the spring.
            _wings[size].alpha = Mathf.Clamp01(value * 3f);
            ApplyWings(size);
        });
    }

    void InsertGlint(Sequence sequence, BadgeStep step)
    {
        Insert(sequence, step, Ease.Linear, 0f, value =>
        {
            _glint = Envelope(value, GLINT_PEAK_AT, Ease.OutQuad, Ease.InQuad, 0f);
            ApplyFlash();
            // Flutter only touches new wings that are already showing.
            if (_toSize == 0 || !_swapped) { return; }
            // Flutter rises to 0.08 at 30% of the glint, then falls with the spring ease, which
            // can carry it past rest inward.
            _wings[_toSize].flutter = FLUTTER * Envelope(value, GLINT_PEAK_AT, Ease.OutQuad, _springEase, Overshoot);
            ApplyWings(_toSize);
        });
    }

    /// <summary>
    /// Start and end may come in either order; the earlier one, clamped to 0–1, is scaled to
    /// seconds. Example: start 0.25 with a 2 s duration begins at 0.5 s.
    /// </summary>
    float StartOf(BadgeStep step) => Mathf.Clamp01(Mathf.Min(step.start, step.end)) * _duration;

    void Insert(Sequence sequence, BadgeStep step, Ease ease, float overshoot, System.Action<float> apply)
    {
        // A zero-length step still gets a tiny positive duration, so it delivers its final value.
        float duration = Mathf.Max(0.0001f, Mathf.Abs(step.end - step.start) * _duration);
        // Each step owns its progress variable, which the getter hands back to DOTween.
        float progress = 0f;
        sequence.Insert(StartOf(step), DOTween.To(() => progress, value =>
        {
            progress = value;
            apply(value);
        }, 1f, duration)
        .SetEase(ease, overshoot));
    }

    /// <summary>
    /// Example with peakAt 0.3: t 0.15 is rise input 0.5, t 0.65 is fall input 0.5. A fall ease
    /// that overshoots returns values below 0.
    /// </summary>
    static float Envelope(float t, float peakAt, Ease rise, Ease fall, float overshoot)
    {
        if (t < peakAt)
        {
            return DOVirtual.EasedValue(0f, 1f, t / peakAt, rise);
        }
        return DOVirtual.EasedValue(1f, 0f, (t - peakAt) / (1f - peakAt), fall, overshoot);
    }

    void ApplyCircle()
    {
        // With default energy, full charge before release gives 1.075; at the pop peak after full
        // release it is 1.1025.
        float scale = 1f + Charge * _charge * (1f - _release) + Pop * _pop;
        PoseCircle(Vector3.one * scale);
    }

    void ApplyFlash()
    {
        // The larger term wins, so the glint only raises Flash once the fading glow has dropped
        // below it; its own peak is 0.35 of FlashPeak.
        _visual.Flash = Mathf.Max(FlashPeak * _glow * (1f - _glowFade), FlashPeak * GLINT_FLASH * _glint);
    }

    void ApplyTremble(float t, BadgeStep step)
    {
        // Example: at t 0.45 strength is 0.25; at 0.95 it is 0.5 on the way down.
        float strength = t < TREMBLE_CUT_AT ? Mathf.Pow(t / TREMBLE_CUT_AT, 2f) : (1f - t) / (1f - TREMBLE_CUT_AT);
        // Phase grows 22 units per second of the step's length, so the jitter speed doesn't change
        // with the step's duration.
        float phase = t * Mathf.Abs(step.end - step.start) * _duration * TREMBLE_FREQUENCY;
        // Each Perlin sample minus 0.5 lies roughly within ±0.5, so at full strength the offset
        // reaches about ±Tremble units per axis.
        var offset = new Vector3(Mathf.PerlinNoise(phase, GLINT_PEAK_AT) - .5f, Mathf.PerlinNoise(.7f, phase) - .5f, 0f) * (2f * Tremble * strength);
        // Writes the badge root position directly; ResetToRest restores it from
        // _badgeRestPosition.
        _visual.transform.localPosition = _badgeRestPosition + offset;
    }

    static Color RingColorOf(BadgeVisualSO config)
    {
        if (config == null) { return Color.white; }
        // Wingless badges take the ring tint from the circle's outer gradient instead.
        var side = config.wingSize == BadgeWingSize.None ? config.circleOuter : config.wingOuter;
        return side.gradient.Evaluate(RING_COLOR_AT);
    }

    void ApplyRing(float t)
    {
        if (_ring == null) { return; }
        // The ring shows only strictly inside its step, so it is hidden at both ends.
        bool visible = t > 0f && t < 1f;
        if (_ring.gameObject.activeSelf != visible) { _ring.gameObject.SetActive(visible); }
        if (!_ringRestCaptured)
        {
            _ringRestScale = _ring.rectTransform.localScale;
            _ringRestCaptured = true;
        }
        // Example: at t 0.5 OutCubic gives 0.875, so the ring is 2.0 times its rest scale.
        _ring.rectTransform.localScale = _ringRestScale * Mathf.Lerp(RING_FROM, RING_TO, DOVirtual.EasedValue(0f, 1f, t, Ease.OutCubic));
        // Alpha falls quadratically from 0.8: at t 0.5 it is 0.2.
        _ring.color = new Color(_ringColor.r, _ringColor.g, _ringColor.b, RING_ALPHA * (1f - t) * (1f - t));
    }

    void SetSwapped(bool swapped)
    {
        // Repeated calls with the same value do nothing, so the whoosh tween can report every
        // frame without resetting the new wings.
        if (swapped == _swapped) { return; }
        _swapped = swapped;
        _visual.ShowWingSize(VisibleSize);
        // the old wings stay out where they flew; the new ones fly in from out there
        if (swapped && _toSize > 0) { _wings[_toSize] = WingState.SentOut(_sendScale); }
        ApplyWings(VisibleSize);
    }

    void ApplyWings(int size)
    {
        // Size 0 means no wings, so there is nothing to pose.
        if (size <= 0) { return; }
        var state = _wings[size];
        PoseWings(size, state.sent + state.flutter, state.scale);
        // Sizes that aren't visible are posed but never set the shared WingAlpha.
        if (size == VisibleSize) { _visual.WingAlpha = state.alpha; }
    }

    void Finish(BadgeVisualSO to)
    {
        ResetToRest();
        _visual.Apply(to);
        _visual.Flash = 0f;
    }

    void PoseWings(int size, float sent, float scale)
    {
        _visual.GetWingRoots(size, _roots);
        foreach (var root in _roots)
        {
            // The rest pose, pivot and outward direction are captured on first use and reused
            // afterwards.
            var rest = WingRest(root);
            // Turn and scale happen about the wing's pivot, then the wing is pushed along its
            // outward direction; with distance 120 and sent 0.5 that is 60 units.
            PoseAround(root, rest, _sendTilt * sent, Vector3.one * scale);
            root.localPosition += rest.outward * (_sendDistance * sent);
        }
    }

    void PoseCircle(Vector3 scale)
    {
        var circle = _visual.Circle;
        if (circle != null) { PoseAround(circle, CircleRest(circle), 0f, scale); }
    }

    static void PoseAround(Transform target, Pose rest, float angle, Vector3 scale)
    {
        var turn = Quaternion.Euler(0f, 0f, angle);
        target.localRotation = rest.rotation * turn;
        target.localScale = Vector3.Scale(rest.scale, scale);
        // The offset from the pivot is scaled and turned, so the pivot stays put and the transform
        // swings around it.
        target.localPosition = rest.pivot + turn * Vector3.Scale(rest.position - rest.pivot, scale);
    }

    Pose WingRest(Transform root)
    {
        if (_rest.TryGetValue(root, out var pose)) { return pose; }
        var outer = root.Find("Outer") as RectTransform;
        // The pivot is the centre of the "Outer" child's rect, falling back to the root's own
        // position.
        var pivot = outer != null ? outer.TransformPoint(outer.rect.center) : root.position;
        pose = Capture(root, pivot);
        // the circle is the source, the outside of the rosette the destination
        var circlePivot = root.parent.InverseTransformPoint(CircleCenter());
        var outward = pose.pivot - circlePivot;
        outward.z = 0f;
        // A wing whose pivot sits on the circle centre falls back to pushing right.
        pose.outward = outward.sqrMagnitude > 0.0001f ? outward.normalized : Vector3.right;
        // Pose is a struct, so the copy carrying outward must overwrite the one Capture cached.
        _rest[root] = pose;
        return pose;
    }

    Vector3 CircleCenter()
    {
        var circle = _visual.Circle;
        var inner = circle != null ? circle.Find("Inner") as RectTransform : null;
        // The centre of the "Inner" child's rect is preferred, then the circle's position, then
        // the badge's.
        if (inner != null) { return inner.TransformPoint(inner.rect.center); }
        return circle != null ? circle.position : _visual.transform.position;
    }

    Pose CircleRest(Transform circle)
    {
        if (_rest.TryGetValue(circle, out var pose)) { return pose; }
        return Capture(circle, CircleCenter());
    }

    Pose Capture(Transform target, Vector3 pivotWorld)
    {
        var pose = new Pose
        {
            position = target.localPosition,
            rotation = target.localRotation,
            scale = target.localScale,
            pivot = target.parent.InverseTransformPoint(pivotWorld),
        };
        _rest[target] = pose;
        return pose;
    }

    void HideRing()
    {
        if (_ring == null) { return; }
        // Ring scale is restored only once a rest scale has been captured.
        if (_ringRestCaptured) { _ring.rectTransform.localScale = _ringRestScale; }
        if (_ring.gameObject.activeSelf) { _ring.gameObject.SetActive(false); }
    }

    /// <summary>Snap the badge back to the pose it was captured in (wings, circle, badge transform, ring).</summary>
    public void ResetToRest()
    {
        foreach (var pair in _rest)
        {
            // Destroyed transforms are skipped, since the cache can outlive them.
            if (pair.Key != null)
            {
                pair.Key.localPosition = pair.Value.position;
                pair.Key.localRotation = pair.Value.rotation;
                pair.Key.localScale = pair.Value.scale;
            }
        }
        if (_visual != null && _badgeRestCaptured)
        {
            // Kills any tweens on the badge root before snapping it back.
            _visual.transform.DOKill();
            _visual.transform.localScale = _badgeRestScale;
            _visual.transform.localPosition = _badgeRestPosition;
        }
        HideRing();
    }

    struct WingState
    {
        public float sent;
        public float scale;
        public float alpha;
        public float flutter;

        public static WingState AtRest => new WingState { scale = 1f, alpha = 1f };
        public static WingState SentOut(float scale) => new WingState { sent = 1f, scale = scale };
    }

    struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale;
        public Vector3 pivot;
        public Vector3 outward;
    }
}
