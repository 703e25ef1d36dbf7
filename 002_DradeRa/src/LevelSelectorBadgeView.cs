using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

// One badge on the level selector track: a map position whose rank is already reached. It shows the
// rank's badge, its name and, when given, the level the rank was reached at.
//
// The visual and both texts are optional. The level label hides when no level is given.
public class LevelSelectorBadgeView : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    const string AT_LEVEL_KEY = "TRAINING_CONFIG.RANK_AT_LEVEL";

    [SerializeField] BadgeVisual _visual;
    [SerializeField] TMP_Text _nameText;
    [SerializeField] TMP_Text _levelText;
    [Header("Hover")]
    [SerializeField] float _hoverLift = 6f;
    [SerializeField] float _hoverScale = 1.08f;
    [SerializeField] float _hoverDuration = 0.15f;

    public TrainingProgressionRank Rank { get; private set; }
    public RectTransform RectTransform => transform as RectTransform;
    public BadgeVisual Visual => _visual;
    public TMP_Text NameText => _nameText;

    private int _atLevel;
    private Vector3 _visualRest;
    private Vector3 _visualRestScale = Vector3.one;

    void OnValidate() => AutoWire();

    void Awake()
    {
        AutoWire();
        if (_visual == null) return;
        // Rest pose is captured once here; hover and ResetHover always return the visual to this
        // pose, so moving the visual at runtime after Awake is undone by the next hover.
        _visualRest = _visual.transform.localPosition;
        _visualRestScale = _visual.transform.localScale;
    }

    /// <summary>
    /// Killing the tweens and snapping back on disable keeps a badge that is hidden mid-hover from
    /// coming back lifted.
    /// </summary>
    void OnDisable() => ResetHover();

    // Hover tweens the visual (a child) rather than the badge itself, so a layout that owns this
    // RectTransform's position and scale doesn't overrule the tween.
    public void ResetHover()
    {
        if (_visual == null) return;
        _visual.transform.DOKill();
        _visual.transform.localPosition = _visualRest;
        _visual.transform.localScale = _visualRestScale;
    }

    public void OnPointerEnter(PointerEventData eventData) => Hover(true);
    public void OnPointerExit(PointerEventData eventData) => Hover(false);

    void Hover(bool hovered)
    {
        if (_visual == null) return;
        var t = _visual.transform;
        // Killing first stops an enter and exit tween fighting over the same transform when the
        // pointer passes quickly.
        t.DOKill();
        // SetUpdate(true) runs the tween on unscaled time, so hover still animates while the game
        // is paused; SetLink ends it with the badge object.
        t.DOLocalMove(hovered ? _visualRest + new Vector3(0f, _hoverLift, 0f) : _visualRest,
                _hoverDuration).SetEase(Ease.OutCubic).SetUpdate(true).SetLink(gameObject);
        t.DOScale(hovered ? _visualRestScale * _hoverScale : _visualRestScale, _hoverDuration)
                .SetEase(Ease.OutCubic).SetUpdate(true).SetLink(gameObject);
    }

    void AutoWire()
    {
        if (_visual == null) _visual = GetComponentInChildren<BadgeVisual>(true);
        foreach (var text in GetComponentsInChildren<TMP_Text>(true))
        {
            // Any child text whose name contains "Level" is taken as the level label; the first
            // other text becomes the name label.
            if (text.name.Contains("Level"))
            {
                if (_levelText == null) _levelText = text;
            }
            else if (_nameText == null)
            {
                _nameText = text;
            }
        }
    }

    public void Show(TrainingProgressionRank rank, bool dimmed = false, int atLevel = 0)
    {
        Rank = rank;
        gameObject.SetActive(true);
        if (_visual != null)
        {
            _visual.Apply(rank.visual);
            _visual.Dim = dimmed ? 1f : 0f;
        }
        if (_nameText != null) _nameText.text = rank.LocalizedName;

        _atLevel = atLevel;
        if (_levelText != null)
        {
            // A level of 0 or less means no level was given, so the label hides instead of showing
            // a formatted value.
            if (atLevel > 0)
            {
                _levelText.text = string.Format(
                        LocalizationManager.instance.GetLocalizedValue(AT_LEVEL_KEY), atLevel);
            }
            else LevelSelectorFadeToggle.On(_levelText).SetVisible(false);
        }
    }

    // Fade the label with the rail row it sits next to.
    public void SetLevelLabelVisible(bool visible)
    {
        // The label only shows when a level above 0 was given, whatever the rail row asks for.
        if (_levelText != null) LevelSelectorFadeToggle.On(_levelText).SetVisible(visible && _atLevel > 0);
    }

    public void Hide()
    {
        // Clearing Rank lets callers tell a hidden, pooled badge from a shown one.
        Rank = null;
        gameObject.SetActive(false);
    }
}
