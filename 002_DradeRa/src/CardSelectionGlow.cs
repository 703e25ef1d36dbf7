using UnityEngine;
using UnityEngine.UI;

// A single "UI backlight" that travels behind the selected card and highlights it.
[DisallowMultipleComponent]
public class CardSelectionGlow : MonoBehaviour
{
    [Header("Look")]
    [Tooltip("Optional soft radial sprite. Leave empty to auto-generate a soft glow texture at runtime.")]
    [SerializeField] private Sprite _glowSprite;

    [Tooltip("Peak opacity of the glow (0-1).")]
    [SerializeField, Range(0f, 1f)] private float _maxAlpha = 0.85f;

    [Range(1f, 2.5f)]
    [Tooltip("Brightens the card colour so the halo reads as light rather than paint. 1 = exact card colour.")]
    [SerializeField] private float _brightness = 1.35f;

    [Tooltip("How far the glow extends past the card's edges, in UI units.")]
    [SerializeField] private float _padding = 55f;

    [Tooltip("When off, the glow ignores the scroll's RectMask2D so it can bloom past the viewport edges. Turn on to clip it to the scroll area.")]
    [SerializeField] private bool _maskable = false;

    [Header("Motion")]
    [Tooltip("On: the glow glides from the old card to the newly selected one. Off: it just appears (fades in) on the new card with no travel.")]
    [SerializeField] private bool _slideBetweenCards = true;

    [Tooltip("How fast the glow fades IN behind the card. Lower = it appears more slowly.")]
    [SerializeField] private float _fadeInSpeed = 1.6f;

    [Tooltip("How fast the glow fades OUT when the card is deselected. Higher = snappier.")]
    [SerializeField] private float _fadeOutSpeed = 8f;

    [Tooltip("Slide speed as the glow re-homes to a newly selected card. Higher = snappier; keep high so it tracks scrolling 1:1.")]
    [SerializeField] private float _moveSpeed = 22f;

    [Header("Pulse (optional)")]
    [Tooltip("Subtle breathing on the selected glow. 0 disables it.")]
    [SerializeField] private float _pulseAmplitude = 0.08f;
    [SerializeField] private float _pulseSpeed = 2.2f;

    private RectTransform _glowRect;
    private Image _glowImage;
    private CanvasGroup _canvasGroup;

    private TrainingCard _target;
    private float _targetAlpha;
    private Color _targetColor = Color.white;
    private bool _snapNext;

    private static Sprite _sharedRadial;

    private void Awake()
    {
        BuildGlow();
    }

    private void OnEnable()
    {
        // Subscribed in OnEnable and unsubscribed in OnDisable, so a disabled glow leaves no
        // handler on the static event.
        TrainingCard.OnSelectionChanged += SetTarget;
        // Adopt an already-active selection (e.g. the glow object is toggled on after cards exist).
        if (TrainingCard.CurrentlySelected != null)
        {
            SetTarget(TrainingCard.CurrentlySelected);
        }
    }

    private void OnDisable()
    {
        TrainingCard.OnSelectionChanged -= SetTarget;
    }

    private void SetTarget(TrainingCard card)
    {
        _target = card;
        if (card != null)
        {
            _targetColor = ScaleBrightness(card.CardColor, _brightness);
            // The alpha lives in the CanvasGroup, so the image itself stays fully opaque and only
            // carries the tint.
            _glowImage.color = new Color(_targetColor.r, _targetColor.g, _targetColor.b, 1f);
            _targetAlpha = _maxAlpha;
            // Snap instead of gliding when the glow has no meaningful presence yet.
            _snapNext = _canvasGroup == null || _canvasGroup.alpha <= 0.01f || !_glowRect.gameObject.activeSelf;
            _glowRect.SetAsFirstSibling();
        }
        else
        {
            _targetAlpha = 0f;
        }
    }

    private void LateUpdate()
    {
        // The glow hugs whatever card currently holds the (single) selection, so we
        // track the selected card's live rect.
        bool visible = _target != null && _target.gameObject.activeInHierarchy;

        if (!visible)
        {
            // An inactive target fades the glow out but stays stored, so it can reappear if the
            // card reactivates.
            _targetAlpha = 0f;
        }
        else
        {
            _targetAlpha = _maxAlpha;
        }

        // --- Alpha (optional soft pulse while shown) ---
        if (_canvasGroup != null)
        {
            float pulse = (visible && _pulseAmplitude > 0f)
                ? 1f - _pulseAmplitude * (0.5f - 0.5f * Mathf.Cos(Time.unscaledTime * _pulseSpeed))
                : 1f;
            float goal = _targetAlpha * pulse;
            // Fade IN and OUT use independent speeds so the halo can appear slowly and
            // vanish quickly.
            float speed = goal >= _canvasGroup.alpha ? _fadeInSpeed : _fadeOutSpeed;
            // Unscaled time keeps the fade running while the game is paused with timeScale at 0.
            _canvasGroup.alpha = Mathf.MoveTowards(_canvasGroup.alpha, goal, speed * Time.unscaledDeltaTime);
        }

        if (!visible)
        {
            if (_canvasGroup != null && _canvasGroup.alpha <= 0.001f)
            {
                // Deactivated only after the fade has fully finished, so a pending fade-out is
                // never cut off.
                _glowRect.gameObject.SetActive(false);
            }
            return;
        }

        if (!_glowRect.gameObject.activeSelf)
        {
            _glowRect.gameObject.SetActive(true);
        }

        // Keep the glow behind its siblings.
        if (_glowRect.GetSiblingIndex() != 0)
        {
            _glowRect.SetAsFirstSibling();
        }

        RectTransform src = _target.RectTransform;

        // World-space center + lossy scale of the card, transformed into glow-local space.
        // Using world scale lets the glow compensate for any ancestor scaling.
        Vector3 worldCenter = src.TransformPoint(src.rect.center);
        Vector3 localPos = _glowRect.parent != null
            ? _glowRect.parent.InverseTransformPoint(worldCenter)
            : worldCenter;

        float parentScale = _glowRect.lossyScale.x;
        // Uses the x axis only and assumes uniform scale. Example: a card hovered at 1.05 under a
        // parent at 1 gives relative 1.05.
        float relative = parentScale != 0f ? src.lossyScale.x / parentScale : 1f;

        // rect.size is the AUTHORED size (Rect.size ignores transform scale); the source's
        // scale is applied through `relative`.
        Vector2 targetSize = src.rect.size * relative
                           + Vector2.one * (_padding * 2f);

        // Optionally glide to the newly selected card; otherwise re-home instantly so only
        // the fade is perceived.
        if (_snapNext || !_slideBetweenCards)
        {
            _glowRect.localPosition = localPos;
            _glowRect.sizeDelta = targetSize;
        }
        else
        {
            float t = 1f - Mathf.Exp(-_moveSpeed * Time.unscaledDeltaTime);
            _glowRect.localPosition = Vector3.Lerp(_glowRect.localPosition, localPos, t);
            _glowRect.sizeDelta = Vector2.Lerp(_glowRect.sizeDelta, targetSize, t);
        }
        // Snapping applies to a single frame; later frames of the same selection glide to follow
        // scrolling.
        _snapNext = false;
    }

    private void BuildGlow()
    {
        var go = new GameObject(
            "SelectionGlow",
            typeof(RectTransform),
            typeof(CanvasGroup),
            typeof(Image));

        _glowRect = go.GetComponent<RectTransform>();
        _glowRect.SetParent(transform, false);
        _glowRect.SetAsFirstSibling();
        _glowRect.pivot = new Vector2(0.5f, 0.5f);
        _glowRect.anchorMin = _glowRect.anchorMax = new Vector2(0.5f, 0.5f);
        // SetParent with false keeps local values, so the scale is reset here to one relative to
        // the parent.
        _glowRect.localScale = Vector3.one; // guard against an inherited odd parent scale

        // Be neutral inside any layout group (Vertical/Horizontal Layout Group).
        go.AddComponent<LayoutElement>().ignoreLayout = true;

        _canvasGroup = go.GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0f;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;

        _glowImage = go.GetComponent<Image>();
        _glowImage.raycastTarget = false;
        // Off by default (the glow escapes the mask); the inspector toggle flips it on.
        _glowImage.maskable = _maskable;
        // Several glows share one generated sprite, and it is never destroyed.
        _glowImage.sprite = _glowSprite != null ? _glowSprite : GenerateRadialSprite();

        go.SetActive(false);
    }

    private static Color ScaleBrightness(Color c, float factor)
    {
        return new Color(
            Mathf.Clamp01(c.r * factor),
            Mathf.Clamp01(c.g * factor),
            Mathf.Clamp01(c.b * factor),
            c.a);
    }

    // Soft radial falloff in pure white (tinted at runtime), steep toward the edge
    // (pow 2.2) so it never reads as a hard ring.
    private static Sprite GenerateRadialSprite()
    {
        if (_sharedRadial != null)
        {
            return _sharedRadial;
        }

        const int size = 128;
        Texture2D tex = new Texture2D(size, size, TextureFormat.RGBA32, false)
        {
            wrapMode = TextureWrapMode.Clamp,
            filterMode = FilterMode.Bilinear
        };

        // Exact center between pixels (63.5, not 64) so the falloff is symmetric.
        Vector2 center = new Vector2(size * 0.5f - 0.5f, size * 0.5f - 0.5f);
        float radius = size * 0.5f;
        Color32[] pixels = new Color32[size * size];

        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float dist = Vector2.Distance(new Vector2(x, y), center) / radius;
                float falloff = Mathf.Clamp01(1f - dist);
                // Example: halfway to the edge the falloff is 0.5, which gives 0.5^2.2 ≈ 0.22, or
                // an alpha of about 55.
                byte a = (byte)Mathf.RoundToInt(Mathf.Pow(falloff, 2.2f) * 255f);
                pixels[y * size + x] = new Color32(255, 255, 255, a);
            }
        }

        tex.SetPixels32(pixels);
        // Mipmaps are not generated and the texture stays readable.
        tex.Apply(false, false);

        _sharedRadial = Sprite.Create(
            tex,
            new Rect(0, 0, size, size),
            new Vector2(0.5f, 0.5f),
            100f,
            0,
            SpriteMeshType.FullRect);

        return _sharedRadial;
    }
}
