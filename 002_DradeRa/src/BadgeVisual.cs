/*
 * Draws a badge made of a circle (an inner Image and an outer UIGradient) and left and right wings
 * in three sizes. The parts are looked up by child path once and then cached. Refresh shows only
 * the wings of the chosen size, then recomputes every color. Colors come from the current config,
 * optionally blended toward a morph target by Morph. Each color then passes through Tone, which
 * dims it by Dim and pulls it toward the flash color by Flash. Three Gradient fields are rewritten
 * on each color pass and handed to the circle and to every wing effect.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[SelectionBase]
public class BadgeVisual : MonoBehaviour
{
    private const int WING_SIZES = 3;
    private static readonly string[] WING_SIDES = { "RightWing", "LeftWing" };
    private static readonly BadgeGradient WHITE = new BadgeGradient();
    /// <summary>
    /// Shared scratch list for CollectTimes, used by every instance; it holds only the key times of
    /// the most recent blend.
    /// </summary>
    private static readonly List<float> _times = new List<float>();

    public BadgeVisualSO Config => _config;
    /// <summary>
    /// Calls Wire first, so the circle can be read even before Awake has run.
    /// </summary>
    public Transform Circle
    {
        get
        {
            Wire();
            return _circle;
        }
    }

    [SerializeField] private BadgeVisualSO _config;

    [Header("Dimmed")] [Tooltip("Saturation left at full dim")] [Range(0, 1)] [SerializeField]
    private float _dimSaturation = 0.25f;
    [Range(0, 1)] [SerializeField] private float _dimBrightness = 0.55f;
    [Range(0, 1)] [SerializeField] private float _dimAlpha = 0.8f;

    [Header("Flash")] [SerializeField] private Color _flashColor = new Color(1f, 0.95f, 0.7f);

    [Range(0, 1)] [SerializeField] private float _dim;
    [Range(0, 1)] [SerializeField] private float _flash;

    private const int MAX_GRADIENT_KEYS = 8;

    private Transform _circle;
    private Image _circleInner;
    private UIGradient _circleOuter;
    private List<Wing> _wings;

    private BadgeVisualSO _morphTo;
    private bool _morphing;
    private float _morph;
    /// <summary>
    /// -1 means no override; any value of 0 or more replaces the config's wing size in
    /// RefreshShape.
    /// </summary>
    private int _wingSizeOverride = -1;
    private float _wingAlpha = 1f;

    private readonly Gradient _circleOuterGradient = new Gradient();
    private readonly Gradient _wingOuterGradient = new Gradient();
    private readonly Gradient _wingInnerGradient = new Gradient();

    public float Dim
    {
        get => _dim;
        set
        {
            // Clamped to 0..1; only the colors are recomputed, the shape is left as it is.
            _dim = Mathf.Clamp01(value);
            RefreshColors();
        }
    }

    public float Flash
    {
        get => _flash;
        set
        {
            _flash = Mathf.Clamp01(value);
            RefreshColors();
        }
    }

    public float Morph
    {
        get => _morph;
        set
        {
            _morph = Mathf.Clamp01(value);
            RefreshColors();
        }
    }

    public float WingAlpha
    {
        get => _wingAlpha;
        set
        {
            _wingAlpha = Mathf.Clamp01(value);
            RefreshColors();
        }
    }

    /// <summary>
    /// Tweens through the Dim setter, so every tween step clamps the value and recomputes the
    /// colors.
    /// </summary>
    public Tweener DODim(float target, float duration)
        => DOTween.To(() => _dim, v => Dim = v, target, duration);

    public Tweener DOFlash(float target, float duration)
        => DOTween.To(() => _flash, v => Flash = v, target, duration);

    private void Awake()
    {
        Refresh();
    }

    /// <summary>
    /// Resets the morph state, the size override and the wing alpha before the full refresh. The
    /// fields are written directly, so no partial color pass runs in between.
    /// </summary>
    public void Apply(BadgeVisualSO config)
    {
        _config = config;
        _morphTo = null;
        _morphing = false;
        _morph = 0;
        _wingSizeOverride = -1;
        _wingAlpha = 1f;
        Refresh();
    }

    /// <summary>
    /// _config stays the source side. Morph starts at 0, so the colors match _config until a caller
    /// raises Morph toward 1.
    /// </summary>
    public void BeginMorph(BadgeVisualSO target)
    {
        _morphTo = target;
        _morphing = true;
        _morph = 0;
        Refresh();
    }

    public void ShowWingSize(int size)
    {
        _wingSizeOverride = size;
        Refresh();
    }

    /// <summary>
    /// A null config gives 0, which matches no wing (sizes run 1..3), so every wing is hidden.
    /// </summary>
    public static int SizeOf(BadgeVisualSO config)
    {
        return config != null ? (int)config.wingSize : 0;
    }

    /// <summary>
    /// Returns the wing roots of that size from both sides, whether they are active or not.
    /// </summary>
    public void GetWingRoots(int size, List<Transform> roots)
    {
        roots.Clear();
        Wire();
        foreach (Wing wing in _wings)
        {
            if (wing.size == size)
            {
                roots.Add(wing.root.transform);
            }
        }
    }

    public void Refresh()
    {
        Wire();
        RefreshShape();
        RefreshColors();
    }

    /// <summary>
    /// A non-null _wings acts as the wired flag, so the lookup runs once per instance. A missing
    /// root is skipped with a warning, so _wings can hold fewer than six wings. A missing Inner or
    /// Outer is stored as null, and Assign skips it later.
    /// </summary>
    private void Wire()
    {
        if (_wings != null)
        {
            return;
        }

        _circle = transform.Find("Circle");
        _circleInner = Find<Image>(transform, "Circle/Inner");
        _circleOuter = Find<UIGradient>(transform, "Circle/Outer");

        _wings = new List<Wing>();
        foreach (string side in WING_SIDES)
        {
            for (int n = 1; n <= WING_SIZES; n++)
            {
                // Builds paths such as "RightWing/2".
                Transform root = transform.Find($"{side}/{n}");
                if (root == null)
                {
                    Debug.LogWarning($"{name}: missing '{side}/{n}'.", this);
                    continue;
                }

                _wings.Add(new Wing(
                    n,
                    root.gameObject,
                    Find<UIGradient>(root, "Inner"),
                    Find<UIGradient>(root, "Outer")));
            }
        }
    }

    /// <summary>
    /// Returns null and logs a warning when either the child or its component is missing.
    /// </summary>
    private T Find<T>(Transform parent, string path) where T : Component
    {
        Transform child = parent.Find(path);
        T found = child != null ? child.GetComponent<T>() : null;
        if (found == null)
        {
            Debug.LogWarning($"{name}: missing {typeof(T).Name} on '{parent.name}/{path}'.", this);
        }

        return found;
    }

    private void RefreshShape()
    {
        int size = _wingSizeOverride >= 0 ? _wingSizeOverride : SizeOf(_config);
        foreach (Wing wing in _wings)
        {
            bool active = wing.size == size;
            // Calls SetActive only when the state actually changes.
            if (wing.root.activeSelf != active)
            {
                wing.root.SetActive(active);
            }
        }
    }

    private void RefreshColors()
    {
        // Setters and tweens can run before Wire has filled the cached parts; until then there is
        // nothing to color.
        if (_wings == null)
        {
            return;
        }

        BadgeVisualSO from = _config;
        // When not morphing, to equals from and morph is 0, so every blend below reduces to the
        // config's own values.
        BadgeVisualSO to = _morphing ? _morphTo : _config;
        float morph = _morphing ? _morph : 0f;

        if (_circleInner != null)
        {
            _circleInner.color = Tone(Color.Lerp(InnerOf(from), InnerOf(to), morph));
        }

        // A null config falls back to a default BadgeGradient.
        BadgeGradient circleOuterFrom = from != null ? from.circleOuter : WHITE;
        BadgeGradient circleOuterTo = to != null ? to.circleOuter : WHITE;
        // The circle uses an alpha scale of 1, so WingAlpha affects only the wings.
        WriteBlended(circleOuterFrom, circleOuterTo, morph, 1f, _circleOuterGradient);
        Assign(_circleOuter, _circleOuterGradient, Mathf.Lerp(circleOuterFrom.angle, circleOuterTo.angle, morph));

        BadgeGradient outerFrom = from != null ? from.wingOuter : WHITE;
        BadgeGradient outerTo = to != null ? to.wingOuter : WHITE;
        BadgeGradient innerFrom = from != null ? from.wingInner : WHITE;
        BadgeGradient innerTo = to != null ? to.wingInner : WHITE;
        WriteBlended(outerFrom, outerTo, morph, _wingAlpha, _wingOuterGradient);
        WriteBlended(innerFrom, innerTo, morph, _wingAlpha, _wingInnerGradient);

        float outerAngle = Mathf.Lerp(outerFrom.angle, outerTo.angle, morph);
        float innerAngle = Mathf.Lerp(innerFrom.angle, innerTo.angle, morph);
        // The same blended Gradient object is assigned to every wing's inner or outer effect.
        foreach (Wing wing in _wings)
        {
            Assign(wing.outer, _wingOuterGradient, outerAngle);
            Assign(wing.inner, _wingInnerGradient, innerAngle);
        }
    }

    private static Color InnerOf(BadgeVisualSO config)
    {
        return config != null ? config.circleInner : Color.white;
    }

    /// <summary>
    /// At either end of the blend, or when both sides are the same object (as when not morphing),
    /// the source is copied with toning. Between the ends, key times from both gradients are
    /// merged, and each gradient is sampled at those times.
    /// </summary>
    private void WriteBlended(BadgeGradient from, BadgeGradient to, float t, float alphaScale, Gradient target)
    {
        if (t <= 0f || ReferenceEquals(from, to))
        {
            WriteToned(from, target, alphaScale);
            return;
        }

        if (t >= 1f)
        {
            WriteToned(to, target, alphaScale);
            return;
        }

        CollectTimes(from, to);

        var colorKeys = new GradientColorKey[_times.Count];
        var alphaKeys = new GradientAlphaKey[_times.Count];
        // Alpha falls toward _dimAlpha as dim rises. For example, dim 0.5 with _dimAlpha 0.8 gives
        // 0.9, and that is then multiplied by alphaScale.
        float scale = Mathf.Lerp(1f, _dimAlpha, _dim) * alphaScale;

        for (int n = 0; n < _times.Count; n++)
        {
            float time = _times[n];
            colorKeys[n] = new GradientColorKey(
                Tone(Color.Lerp(from.gradient.Evaluate(time), to.gradient.Evaluate(time), t)), time);
            alphaKeys[n] = new GradientAlphaKey(
                Mathf.Lerp(AlphaAt(from, time), AlphaAt(to, time), t) * scale, time);
        }

        // Blended output always uses Blend mode, whatever modes the two sources use.
        target.mode = GradientMode.Blend;
        target.SetKeys(colorKeys, alphaKeys);
    }

    /// <summary>
    /// With fadeOpacity set, alpha is a linear ramp from opacityFrom at time 0 to opacityTo at time
    /// 1, and the gradient's own alpha is ignored.
    /// </summary>
    private static float AlphaAt(BadgeGradient source, float time)
    {
        return source.fadeOpacity
            ? Mathf.Lerp(source.opacityFrom, source.opacityTo, time)
            : source.gradient.Evaluate(time).a;
    }

    /// <summary>
    /// Example: keys at 0, 0.5 and 1 plus keys at 0, 0.3 and 1 give 0, 0.3, 0.5, 1. A union of more
    /// than 8 times is replaced by 8 evenly spaced times (0, 1/7, ..., 1), because a Unity Gradient
    /// accepts at most 8 keys.
    /// </summary>
    private static void CollectTimes(BadgeGradient from, BadgeGradient to)
    {
        _times.Clear();
        AddTimes(from);
        AddTimes(to);

        if (_times.Count > MAX_GRADIENT_KEYS)
        {
            _times.Clear();
            for (int n = 0; n < MAX_GRADIENT_KEYS; n++)
            {
                _times.Add(n / (float)(MAX_GRADIENT_KEYS - 1));
            }

            return;
        }

        _times.Sort();
    }

    /// <summary>
    /// 0 and 1 are always added. When fadeOpacity is set, alpha key times are skipped, since the
    /// linear ramp needs only its two ends.
    /// </summary>
    private static void AddTimes(BadgeGradient source)
    {
        AddTime(0f);
        AddTime(1f);

        GradientColorKey[] colors = source.gradient.colorKeys;
        foreach (GradientColorKey key in colors)
        {
            AddTime(key.time);
        }

        if (source.fadeOpacity)
        {
            return;
        }

        GradientAlphaKey[] alphas = source.gradient.alphaKeys;
        foreach (GradientAlphaKey key in alphas)
        {
            AddTime(key.time);
        }
    }

    private static void AddTime(float time)
    {
        // Duplicates are caught by exact float equality only.
        if (!_times.Contains(time))
        {
            _times.Add(time);
        }
    }

    private static void Assign(UIGradient effect, Gradient gradient, float angle)
    {
        if (effect == null)
        {
            return;
        }

        effect.Angle = angle;
        effect.Gradient = gradient;
    }

    /// <summary>
    /// Keeps the source's key count and mode. A fadeOpacity source gets two alpha keys, at 0 and 1.
    /// </summary>
    private void WriteToned(BadgeGradient source, Gradient target, float alphaScale)
    {
        GradientColorKey[] colors = source.gradient.colorKeys;
        GradientAlphaKey[] alphas = source.fadeOpacity
            ? new[]
            {
                new GradientAlphaKey(source.opacityFrom, 0f),
                new GradientAlphaKey(source.opacityTo, 1f),
            }
            : source.gradient.alphaKeys;

        float scale = Mathf.Lerp(1f, _dimAlpha, _dim) * alphaScale;
        for (int n = 0; n < colors.Length; n++)
        {
            colors[n].color = Tone(colors[n].color);
        }

        for (int n = 0; n < alphas.Length; n++)
        {
            alphas[n].alpha *= scale;
        }

        target.mode = source.gradient.mode;
        target.SetKeys(colors, alphas);
    }

    /// <summary>
    /// Example at dim 1 with the defaults: the color moves 75% of the way to its gray, RGB is
    /// scaled by 0.55 and alpha by 0.8. At dim 0 only the flash applies, and it lerps RGB toward
    /// _flashColor while keeping the toned alpha.
    /// </summary>
    private Color Tone(Color color)
    {
        float gray = color.grayscale;
        Color result = Color.Lerp(color, new Color(gray, gray, gray, color.a), _dim * (1f - _dimSaturation));
        float brightness = Mathf.Lerp(1f, _dimBrightness, _dim);
        result = new Color(
            result.r * brightness,
            result.g * brightness,
            result.b * brightness,
            color.a * Mathf.Lerp(1f, _dimAlpha, _dim));

        return Color.Lerp(result, new Color(_flashColor.r, _flashColor.g, _flashColor.b, result.a), _flash);
    }

    /// <summary>
    /// One wing of size 1..3 on one side; its inner and outer effects may be null.
    /// </summary>
    private readonly struct Wing
    {
        public readonly int size;
        public readonly GameObject root;
        public readonly UIGradient inner;
        public readonly UIGradient outer;

        public Wing(int size, GameObject root, UIGradient inner, UIGradient outer)
        {
            this.size = size;
            this.root = root;
            this.inner = inner;
            this.outer = outer;
        }
    }
}
