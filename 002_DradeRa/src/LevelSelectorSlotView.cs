/*
 * Drives one slot of a level track: Show sorts the slot into an empty slot, the in-track rank
 * badge or a level circle, and a level circle takes its sprite, colors, size and halo rings from
 * the LookStyle in _looks at the LevelLook's index. ApplyLook sets a look at once, while
 * FadeToLook and Sonar build DOTween sequences that call ApplyLook when they complete, so the
 * final state is always set exactly. PopIn, hover scaling, the locked-click shake and the
 * past-rank badge are extra feedback on top of the look. AutoWire fills any unset reference from
 * components and child names, and Awake must run before Show because it captures base sizes and
 * registers the click listener.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot of the level track. Three forms, chosen by LevelSlot: a circle for a level, an
/// empty slot and the next rank badge ahead. A level's look is four colors, a circle size and
/// two halo rings.
/// </summary>
public class LevelSelectorSlotView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    // Shared with the settings screen, which shows locked difficulty levels the same way.
    private const string LEVEL_LOCKED_TOOLTIP_KEY = "TRAINING_CONFIG.DIFFICULTY_LEVEL_LOCKED";

    /// <summary>
    /// Awake turns the Button component on or off with this, and OnPointerClick returns early when
    /// it is off, so the locked shake stops too; OnPointerEnter never reads it, which is why hover
    /// keeps working.
    /// </summary>
    [SerializeField]
    [Tooltip("Off keeps hover and scrolling but ignores clicks")]
    private bool _clickable = true;

    [SerializeField]
    private Button _button;

    [Header("Feedback")]
    [SerializeField]
    private float _hoverScale = 1.05f;

    [SerializeField]
    private float _hoverDuration = 0.12f;

    [SerializeField]
    private float _lockedShakeDuration = 0.3f;

    [SerializeField]
    private float _lockedShakeStrength = 6f;

    /// <summary>
    /// The past-rank badge starts this far below its rest position when it rises in, and sinks half
    /// of this distance when it hides.
    /// </summary>
    [SerializeField]
    private float _pastRankRise = 10f;

    [SerializeField]
    private float _pastRankFadeDuration = 0.18f;

    [Header("Looks, indexed by LevelLook: Locked, Unlocked, Selected, Highest, SelectedHighest")]
    [SerializeField]
    private LookStyle[] _looks = new LookStyle[5];

    [SerializeField]
    private Image _circle;

    [SerializeField]
    private Image _innerRing;

    [SerializeField]
    private Image _outerRing;

    [SerializeField]
    private TMP_Text _levelText;

    [SerializeField]
    private LevelSelectorBadgeView _inTrackBadge;

    [Tooltip("Shown above the circle while the track shows past ranks, when this unlocked level granted a rank")]
    [SerializeField]
    private LevelSelectorBadgeView _pastRankBadge;

    [SerializeField]
    private TooltipTrigger _lockedTooltip;

    /// <summary>
    /// Only ApplyLook sets this, so during a FadeToLook it still holds the old look, and PopIn
    /// reads it.
    /// </summary>
    private LevelLook _currentLook;
    /// <summary>
    /// Created on first use by CrossFadeImage and deactivated again by every ApplyLook.
    /// </summary>
    private Image _crossFade;
    /// <summary>
    /// The circle size tween runs on its own beside the look sequence, not inside it, so both
    /// ApplyLook and FadeToLook kill it before setting a size.
    /// </summary>
    private Tween _sizeTween;
    /// <summary>
    /// The last sequence from FadeToLook; Show reads it to let a fade on the same level finish.
    /// </summary>
    private Tween _lookFade;
    /// <summary>
    /// Both are captured once in Awake; CircleSizeDelta scales every look from them.
    /// </summary>
    private Vector2 _baseSizeDelta;
    private Vector2 _baseSize;
    /// <summary>
    /// Taken in Awake because ApplyRing later overwrites the outer ring's sprite with the circle's;
    /// Sonar restores it.
    /// </summary>
    private Sprite _sonarSprite;
    private Tween _shake;

    private CanvasGroup _pastRankGroup;
    private Vector2 _pastRankRest;
    private bool _pastRankShown;

    public LevelSlot Slot { get; private set; }

    public RectTransform RectTransform => transform as RectTransform;

    public RectTransform CircleRectTransform => _circle.rectTransform;

    public Image OuterRing => _outerRing;

    public TMP_Text LevelText => _levelText;

    public bool CircleVisible => _circle.gameObject.activeSelf;

    /// <summary>
    /// Raised with the slot's level number from the Button's onClick, and only while the slot is
    /// selectable.
    /// </summary>
    public event Action<int> OnLevelClicked;

    private void OnValidate()
    {
        // Runs in the editor whenever the inspector changes, so references fill in while the
        // prefab is edited.
        AutoWire();
    }

    /// <summary>
    /// Every branch writes only to a field that is still null, so references set in the inspector
    /// always win over the lookup.
    /// </summary>
    private void AutoWire()
    {
        if (_button == null)
        {
            _button = GetComponent<Button>();
        }

        if (_lockedTooltip == null)
        {
            _lockedTooltip = GetComponent<TooltipTrigger>();
        }

        foreach (LevelSelectorBadgeView badge in GetComponentsInChildren<LevelSelectorBadgeView>(true))
        {
            // A badge whose name contains "Past" becomes the past-rank badge, and the first other
            // badge becomes the in-track badge; later matches are ignored.
            if (badge.name.Contains("Past"))
            {
                if (_pastRankBadge == null) _pastRankBadge = badge;
            }
            else if (_inTrackBadge == null)
            {
                _inTrackBadge = badge;
            }
        }

        // Rings and circle are told apart by name; badge art is skipped.
        foreach (Image image in GetComponentsInChildren<Image>(true))
        {
            // The slot's own Image and any Image under a badge are never taken as circle or ring.
            if (image.gameObject == gameObject || image.GetComponentInParent<LevelSelectorBadgeView>() != null)
            {
                continue;
            }

            // "Outer" is tested before "Ring", so an object named "OuterRing" becomes the outer
            // ring, not the inner one.
            if (image.name.Contains("Outer"))
            {
                if (_outerRing == null) _outerRing = image;
            }
            else if (image.name.Contains("Ring"))
            {
                if (_innerRing == null) _innerRing = image;
            }
            else if (_circle == null)
            {
                _circle = image;
            }
        }

        // If no child image qualified, the slot's own Image serves as the circle.
        if (_circle == null)
        {
            _circle = GetComponent<Image>();
        }

        if (_levelText == null)
        {
            foreach (TMP_Text text in GetComponentsInChildren<TMP_Text>(true))
            {
                if (text.GetComponentInParent<LevelSelectorBadgeView>() == null)
                {
                    _levelText = text;
                    break;
                }
            }
        }
    }

    private void Awake()
    {
        AutoWire();

        // sizeDelta and rect.size differ once anchors stretch, and CircleSizeDelta needs both to
        // scale the circle correctly.
        _baseSizeDelta = _circle.rectTransform.sizeDelta;
        _baseSize = _circle.rectTransform.rect.size;

        if (_outerRing != null)
        {
            _sonarSprite = _outerRing.sprite;
        }

        if (_pastRankBadge != null)
        {
            _pastRankRest = _pastRankBadge.RectTransform.anchoredPosition;
            _pastRankGroup = _pastRankBadge.GetComponent<CanvasGroup>();
            if (_pastRankGroup == null)
            {
                _pastRankGroup = _pastRankBadge.gameObject.AddComponent<CanvasGroup>();
            }
            _pastRankGroup.blocksRaycasts = false;
            _pastRankGroup.interactable = false;
            // Starts hidden, with alpha at 0 and the badge at rest, so the first ShowPastRank
            // rises from below.
            HidePastRank(instant: true);
        }

        _button.enabled = _clickable;
        _button.onClick.AddListener(() =>
        {
            if (Slot.IsSelectable)
            {
                OnLevelClicked?.Invoke(Slot.level);
            }
        });
    }

    public void Show(LevelSlot slot)
    {
        // A running look fade on the same level is left to finish; only the number is updated.
        bool mid = _lookFade != null
            && _lookFade.IsActive()
            && slot.kind == LevelSlotKind.Level
            && slot.level == Slot.level;
        // When mid is true the running fade is kept and the method returns after the number, so
        // the kind switch and ApplyLook are skipped and the fade's own OnComplete lands the look.
        if (!mid)
        {
            _lookFade?.Kill(complete: false);
            _lookFade = null;
        }

        // The rank is compared by reference, so a different rank object with equal contents still
        // resets the feedback.
        if (slot.level != Slot.level || !ReferenceEquals(slot.rank, Slot.rank))
        {
            // The view changed behind the tweens: relayout, level-down, a rebuilt track, so a
            // transient emphasis held mid-animation would stick on the recycled circle
            ResetFeedback();
        }

        // Assigned after both comparisons, which need the previous slot.
        Slot = slot;

        if (mid)
        {
            _levelText.text = slot.level.ToString();
            return;
        }

        switch (slot.kind)
        {
            case LevelSlotKind.Empty:
                SetCircleVisible(false);
                _inTrackBadge?.Hide();
                break;
            case LevelSlotKind.NextRankBadge:
                SetCircleVisible(false);
                _inTrackBadge?.Show(slot.rank, dimmed: false, atLevel: 0);
                break;
            case LevelSlotKind.Level:
                _inTrackBadge?.Hide();
                SetCircleVisible(true);
                // ApplyLook sets interactable again; this call first settles the Button at once so
                // no transition plays.
                _button.SetInteractableInstant(slot.look != LevelLook.Locked);
                ApplyLook(slot.look);
                _levelText.text = slot.level.ToString();
                break;
        }
    }

    public void ApplyLook(LevelLook look)
    {
        // The index is the enum's int value, matching the order named in the inspector header.
        LookStyle style = _looks[(int)look];
        _currentLook = look;

        _circle.sprite = style.sprite;
        _circle.color = style.color;
        _sizeTween?.Kill(complete: false);
        // The size snaps here; any size tween was killed just above so it cannot overwrite it.
        _circle.rectTransform.sizeDelta = CircleSizeDelta(style);
        if (_crossFade != null)
        {
            _crossFade.gameObject.SetActive(false);
        }
        _levelText.color = style.textColor;
        // Locked levels keep their circle but cannot be pressed; the click still reaches
        // OnPointerClick for the shake.
        _button.interactable = look != LevelLook.Locked;

        // The rings copy _circle.sprite, so the circle sprite has to be set first, as it is above.
        ApplyRing(_innerRing, style.innerRingColor, style.innerRingScale);
        ApplyRing(_outerRing, style.outerRingColor, style.outerRingScale);

        // Locked levels explain themselves with a tooltip
        if (_lockedTooltip != null)
        {
            // The tooltip is enabled only while locked, and its text key is set each time.
            _lockedTooltip.enabled = look == LevelLook.Locked;
            if (look == LevelLook.Locked)
            {
                _lockedTooltip.SetTooltipDescription(LEVEL_LOCKED_TOOLTIP_KEY);
            }
        }
    }

    /// <summary>
    /// Fades to the target look: colors, circle size and halo rings tween together, and a
    /// changed sprite crossfades through a temporary image on top of the circle.
    /// Applies the final look when the fade completes.
    /// </summary>
    public Tween FadeToLook(LevelLook look, float duration)
    {
        LookStyle style = _looks[(int)look];

        // Any earlier fade on the circle and text is stopped so two color tweens do not compete.
        _circle.DOKill();
        _levelText.DOKill();
        _sizeTween?.Kill(complete: false);
        // SetUpdate(true) runs the sequence on unscaled time, and SetLink kills it with the slot's
        // GameObject.
        var tween = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        // On a sprite change the overlay takes the old sprite and color, the circle switches to
        // the new sprite under it, and the overlay fades to alpha 0.
        if (style.sprite != _circle.sprite)
        {
            Image cross = CrossFadeImage();
            cross.DOKill();
            cross.sprite = _circle.sprite;
            cross.color = _circle.color;
            cross.gameObject.SetActive(true);
            _circle.sprite = style.sprite;
            tween.Join(cross.DOFade(0f, duration));
        }

        tween.Join(_circle.DOColor(style.color, duration));
        // Not joined to the sequence; with the same duration it ends together, and ApplyLook in
        // OnComplete snaps the size anyway.
        _sizeTween = _circle.rectTransform.DOSizeDelta(CircleSizeDelta(style), duration).SetEase(Ease.OutCubic).SetUpdate(true).SetLink(gameObject);
        tween.Join(_levelText.DOColor(style.textColor, duration));
        FadeRing(tween, _innerRing, style.innerRingColor, style.innerRingScale, duration);
        FadeRing(tween, _outerRing, style.outerRingColor, style.outerRingScale, duration);

        // ApplyLook at the end also hides the overlay, updates interactable and sets the locked
        // tooltip, which the tweens never touch.
        tween.OnComplete(() => ApplyLook(look));
        _lookFade = tween;
        return tween;
    }

    // Halos scale in from a smaller size, a disabled halo shrinks and fades out
    private void FadeRing(Sequence fade, Image ring, Color color, float scale, float duration)
    {
        if (ring == null)
        {
            return;
        }

        ring.DOKill();
        ring.rectTransform.DOKill();

        // Whether the ring was showing decides between growing it in, retargeting it, or shrinking
        // it away.
        bool wasActive = ring.gameObject.activeSelf;
        if (scale > 0f)
        {
            if (!wasActive)
            {
                // A hidden ring is switched on transparent at 0.6 scale with the circle's sprite,
                // so it grows out from inside the circle.
                ring.gameObject.SetActive(true);
                ring.sprite = _circle.sprite;
                ring.color = new Color(color.r, color.g, color.b, 0f);
                ring.rectTransform.localScale = Vector3.one * 0.6f;
            }

            fade.Join(ring.rectTransform.DOScale(scale, duration).SetEase(Ease.OutBack));
            fade.Join(ring.DOColor(color, duration));
        }
        else if (wasActive)
        {
            // Fade and shrink into the circle
            fade.Join(ring.rectTransform.DOScale(0.6f, duration).SetEase(Ease.InCubic));
            // The ring stays active until the sequence completes and ApplyLook deactivates it for
            // a scale of 0.
            fade.Join(ring.DOFade(0f, duration));
        }
    }

    /// <summary>
    /// The outer ring sends out a few expanding, fading pulses from the circle's size, then
    /// the target look lands. Without an outer ring the look is applied right away.
    /// </summary>
    public Tween Sonar(LevelLook lookAfter, int pulses, float pulseDuration, float maxScale, Color color)
    {
        if (_outerRing == null)
        {
            // Even without a ring the caller gets a tween, and the look lands through its
            // callback.
            return DOVirtual.DelayedCall(0f, () => ApplyLook(lookAfter), false);
        }

        LookStyle style = _looks[(int)lookAfter];
        float circleScale = CircleScale(style);
        _outerRing.DOKill();
        _outerRing.rectTransform.DOKill();
        _outerRing.gameObject.SetActive(true);
        // Falls back to the target look's sprite when the outer ring had none at Awake.
        _outerRing.sprite = _sonarSprite != null ? _sonarSprite : style.sprite;
        _outerRing.color = color;
        _outerRing.rectTransform.localScale = Vector3.one * circleScale;

        var sonar = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        // Pulses start 0.6 of a pulse apart and overlap; with 3 pulses of 0.5 they start at 0, 0.3
        // and 0.6, and with circleScale 1.2 and maxScale 2 each grows from 1.2 to 2.4 while fading
        // from the color's alpha to 0.
        for (int pulse = 0; pulse < pulses; pulse++)
        {
            float beat = pulse * pulseDuration * 0.6f;
            sonar.Insert(beat, _outerRing.rectTransform
                .DOScale(maxScale * circleScale, pulseDuration)
                .From(circleScale)
                .SetEase(Ease.OutCubic));
            sonar.Insert(beat, _outerRing.DOFade(0f, pulseDuration).From(color.a).SetEase(Ease.InQuad));
        }

        sonar.OnComplete(() => ApplyLook(lookAfter));
        return sonar;
    }

    // Level bump feedback: the halos scale in and the circle punches
    public Tween PopIn(float duration, float punch)
    {
        // The halo scales come from the look last applied, so calling this mid-fade pops the old
        // look's rings.
        LookStyle style = _looks[(int)_currentLook];
        var pop = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        if (_innerRing != null && style.innerRingScale > 0f)
        {
            pop.Join(_innerRing.rectTransform.DOScale(style.innerRingScale, duration).From(0.6f)
                .SetEase(Ease.OutBack));
        }
        if (_outerRing != null && style.outerRingScale > 0f)
        {
            // The outer halo takes 20 percent longer than the inner one, so the two rings grow out
            // one after the other.
            pop.Join(_outerRing.rectTransform.DOScale(style.outerRingScale, duration * 1.2f).From(0.6f)
                .SetEase(Ease.OutBack));
        }
        // The punch uses 4 vibrations and 0.5 elasticity and returns to the circle's current
        // scale.
        pop.Join(_circle.rectTransform.DOPunchScale(Vector3.one * punch, duration, 4, 0.5f));
        return pop;
    }

    // Hovering grows selectable slots
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Exit has no such check: scaling back to 1 is always correct, even for a slot that
        // stopped being selectable.
        if (!Slot.IsSelectable)
        {
            return;
        }

        ScaleTo(_hoverScale);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ScaleTo(1f);
    }

    /// <summary>
    /// The rank badge rises over a selectable level that granted a rank while the track shows
    /// past ranks, and sinks away otherwise.
    /// </summary>
    public void SetPastRankVisible(bool visible)
    {
        // A level that granted no rank, or cannot be selected, never shows the badge; returning on
        // no change keeps a running animation from restarting.
        bool show = visible && Slot.IsSelectable && Slot.rank != null;
        if (show == _pastRankShown)
        {
            return;
        }

        if (show)
        {
            ShowPastRank();
        }
        else
        {
            HidePastRank(instant: false);
        }
    }

    private void ShowPastRank()
    {
        // With no badge, _pastRankShown stays false, so later calls try again and return here.
        if (_pastRankGroup == null)
        {
            return;
        }

        _pastRankShown = true;
        _pastRankBadge.Show(Slot.rank, dimmed: true, atLevel: 0);
        RectTransform rect = _pastRankBadge.RectTransform;

        rect.DOKill();
        _pastRankGroup.DOKill();
        // Only a fully hidden badge restarts from below; one still fading out rises back from
        // where it is.
        if (_pastRankGroup.alpha <= 0f)
        {
            rect.anchoredPosition = _pastRankRest - new Vector2(0f, _pastRankRise);
        }

        rect.DOAnchorPos(_pastRankRest, _pastRankFadeDuration).SetEase(Ease.OutBack).SetUpdate(true).SetLink(gameObject);
        _pastRankGroup.DOFade(1f, _pastRankFadeDuration).SetUpdate(true).SetLink(gameObject);
    }

    private void HidePastRank(bool instant)
    {
        _pastRankShown = false;
        // The flag clears before the early return, so a hidden or missing badge still counts as
        // not shown.
        if (_pastRankGroup == null || !_pastRankBadge.gameObject.activeSelf)
        {
            return;
        }

        RectTransform rect = _pastRankBadge.RectTransform;
        rect.DOKill();
        _pastRankGroup.DOKill();
        // The instant path resets alpha and position at once, ready for the next rise.
        if (instant)
        {
            _pastRankGroup.alpha = 0f;
            rect.anchoredPosition = _pastRankRest;
            _pastRankBadge.Hide();
            return;
        }

        // While fading it sinks half the rise distance, and the badge is hidden only when the fade
        // completes; a ShowPastRank before then kills this fade, so that OnComplete never runs.
        rect.DOAnchorPos(_pastRankRest - new Vector2(0f, _pastRankRise * 0.5f), _pastRankFadeDuration).SetEase(Ease.InCubic).SetUpdate(true).SetLink(gameObject);
        _pastRankGroup.DOFade(0f, _pastRankFadeDuration).SetUpdate(true).SetLink(gameObject)
            .OnComplete(() => _pastRankBadge.Hide());
    }

    // Clicking a locked level shakes it
    public void OnPointerClick(PointerEventData eventData)
    {
        // Only a clickable, locked level circle shakes; selectable levels go through the Button's
        // onClick instead.
        if (!_clickable || !Slot.IsLevel || Slot.look != LevelLook.Locked)
        {
            return;
        }

        // Completing the old shake triggers its OnKill, putting the circle back at rest before the
        // new shake starts.
        _shake?.Kill(complete: true);

        RectTransform circle = _circle.rectTransform;
        // The shake is horizontal only, and OnKill sets the anchored position to zero however the
        // shake ends.
        _shake = circle
            .DOShakeAnchorPos(_lockedShakeDuration, new Vector2(_lockedShakeStrength, 0f), vibrato: 20, randomness: 0f, snapping: false, fadeOut: true)
            .SetUpdate(true)
            .SetLink(gameObject)
            .OnKill(() => circle.anchoredPosition = Vector2.zero);
    }

    private void ScaleTo(float scale)
    {
        RectTransform rect = RectTransform;
        // Killing first lets a new hover target take over from a half-done scale.
        rect.DOKill();
        rect.DOScale(scale, _hoverDuration).SetEase(Ease.OutCubic).SetUpdate(true).SetLink(gameObject);
    }

    private void ResetFeedback()
    {
        RectTransform rect = RectTransform;
        rect.DOKill();
        rect.localScale = Vector3.one;
        // Killing the shake runs its OnKill, which recenters the circle.
        _shake?.Kill();
        HidePastRank(instant: true);
    }

    // A circle scale of 0 counts as 1
    private static float CircleScale(LookStyle style)
    {
        return style.circleScale > 0f ? style.circleScale : 1f;
    }

    private Vector2 CircleSizeDelta(LookStyle style)
    {
        // Size grows by the rect size times the extra scale: with sizeDelta (100,100), rect size
        // (100,100) and scale 1.2 the result is (120,120); with stretched anchors, sizeDelta (0,0)
        // and rect size (80,80), it is (16,16), which adds the same 20 percent.
        return _baseSizeDelta + _baseSize * (CircleScale(style) - 1f);
    }

    // The over-draw that fades out while the main sprite swaps under it; it stretches over the
    // circle, keeps its aspect setting and takes no raycasts.
    private Image CrossFadeImage()
    {
        if (_crossFade != null)
        {
            return _crossFade;
        }

        // Created once as the circle's child and reused by later crossfades.
        var go = new GameObject("CrossFade", typeof(RectTransform), typeof(Image));
        RectTransform rect = go.transform as RectTransform;
        rect.SetParent(_circle.rectTransform, false);
        // As a child it draws over the circle, and as first sibling it draws beneath the circle's
        // other children.
        rect.SetAsFirstSibling();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        _crossFade = go.GetComponent<Image>();
        _crossFade.raycastTarget = false;
        _crossFade.preserveAspect = _circle.preserveAspect;
        return _crossFade;
    }

    private void ApplyRing(Image ring, Color color, float scale)
    {
        if (ring == null)
        {
            return;
        }

        ring.DOKill();
        ring.rectTransform.DOKill();
        // A scale of 0 or below switches the ring off and leaves its other settings unchanged.
        bool active = scale > 0f;
        ring.gameObject.SetActive(active);
        if (!active)
        {
            return;
        }

        // Each ring takes the circle's current sprite so the halo matches the circle's shape.
        ring.sprite = _circle.sprite;
        ring.color = color;
        ring.rectTransform.localScale = Vector3.one * scale;
    }

    private void SetCircleVisible(bool visible)
    {
        _circle.gameObject.SetActive(visible);
        // A hidden circle also makes the Button non-interactable at once, and both rings are
        // switched off with it.
        _button.SetInteractableInstant(visible);
        if (!visible)
        {
            if (_innerRing != null)
            {
                _innerRing.gameObject.SetActive(false);
            }
            if (_outerRing != null)
            {
                _outerRing.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// One inspector entry in _looks per LevelLook; scales of 0 are read as 1 for the circle and as
    /// hidden for the rings.
    /// </summary>
    [Serializable]
    public struct LookStyle
    {
        public Sprite sprite;

        [Tooltip("Circle size relative to the slot, 0 counts as 1")]
        public float circleScale;

        public Color color;

        public Color textColor;

        [Header("Halo rings, scale 0 hides")]
        public Color innerRingColor;

        public float innerRingScale;

        public Color outerRingColor;

        public float outerRingScale;
    }
}
