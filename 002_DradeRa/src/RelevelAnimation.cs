using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates a relevel on the level selector: after a short pause the track
/// glides from the old top level down to the new one. A ghost of the old top
/// slot travels along, and every level passed takes its new look. A note
/// explaining the change is shown at the end.
/// </summary>
public class RelevelAnimation : MonoBehaviour
{
    [SerializeField] private LevelSelectorTrack _track;
    [SerializeField] private float _startDelay = 0.3f;
    [SerializeField] private float _glideDurationPerLevel = 0.08f;
    [SerializeField] private float _glideMinDuration = 0.9f;
    [SerializeField] private float _glideMaxDuration = 3.5f;
    [SerializeField] private Ease _glideEase = Ease.InOutCubic;
    [SerializeField] private float _lookFadeDuration = 0.35f;
    [Tooltip("Optional line under the track; its text is set from the note key")]
    [SerializeField] private TMP_Text _note;
    [Tooltip("Optional: the note line with its info icon, faded as one; it stays while the pointer is on it")]
    [SerializeField] private CanvasGroup _noteGroup;
    [Tooltip("Optional: the info icon's tooltip; its keys are set from code")]
    [SerializeField] private TooltipTrigger _infoTooltip;
    [SerializeField] private float _ghostFadeDuration = 0.25f;
    [SerializeField] private float _noteFadeDuration = 0.4f;
    [SerializeField] private float _noteHoldDuration = 6f;

    private const string NOTE_KEY = "TRAINING_CONFIG.RELEVEL_NOTE";
    private const string INFO_TITLE_KEY = "TRAINING_CONFIG.RELEVEL_INFO_TITLE";
    private const string INFO_BODY_KEY = "TRAINING_CONFIG.RELEVEL_INFO_BODY";

    private Tween _tween;
    private Tween _noteTween;
    private Image _ghost;
    private TMP_Text _ghostLabel;
    private LevelSelectorState _before;
    private LevelSelectorState _after;
    private int _shownHighest;
    private float _noteHoldLeft;

    /// <summary>True while the relevel animation is running.</summary>
    public bool IsPlaying => _tween != null && _tween.IsActive() && _tween.IsPlaying();
    public event System.Action OnFinished;

    private void Awake()
    {
        if (_track == null)
            _track = GetComponentInParent<LevelSelectorTrack>() ?? GetComponentInChildren<LevelSelectorTrack>(true);
        // Play receives the states before and after the relevel.
        _track.OnRelevelStarted += Play;
        // Another move while this plays cancels it.
        _track.OnSelectionMoved += Cancel;
        if (_infoTooltip != null)
        {
            _infoTooltip.SetTooltipTitle(INFO_TITLE_KEY);
            _infoTooltip.SetTooltipDescription(INFO_BODY_KEY);
        }
        SetNoteAlpha(0f);
    }

    // The note holds after it fades in and then fades out, but never
    // while the pointer is on it, so the icon's tooltip can be read.
    private void Update()
    {
        // A zero hold means no note is pending. While the pointer is on the note the countdown
        // pauses instead of ending.
        if (_noteHoldLeft <= 0f || NoteHovered())
            return;
        _noteHoldLeft -= Time.unscaledDeltaTime;
        if (_noteHoldLeft <= 0f)
            FadeNote(0f);
    }

    private void OnDestroy()
    {
        _track.OnRelevelStarted -= Play;
        _track.OnSelectionMoved -= Cancel;
        _tween?.Kill(false);
        _noteTween?.Kill(false);
    }

    private void Play(LevelSelectorState before, LevelSelectorState after)
    {
        Cancel();
        // A relevel that keeps or raises the top level still raises OnFinished, so anything
        // waiting on the animation is released.
        if (after.highestUnlockedLevel >= before.highestUnlockedLevel)
        {
            Finish(); // no walk-down happened, so there is nothing to show
            return;
        }
        _before = before;
        _after = after;
        _shownHighest = before.highestUnlockedLevel;
        // From here to the settle the track renders the state before the relevel.
        _track.SetRenderState(before, this);
        // Following from the old top to itself over _startDelay holds the view still for the
        // pause; the glide starts only when this completes.
        _tween = _track.Follow(_shownHighest, _shownHighest, _startDelay, Ease.Linear, null)
            .OnComplete(Glide);
    }

    // The track glides from the old top level to the new one; the old top
    // slot is copied as a ghost that travels along. Every level the view
    // passes takes its new look and the ghost's label follows it.
    private void Glide()
    {
        int oldHighest = _before.highestUnlockedLevel;
        int newHighest = _after.highestUnlockedLevel;

        LevelSelectorSlotView slot = _track.GetSlotView(oldHighest);
        _ghost = slot != null ? CreateGhost(slot) : null;
        Vector3 ghostStart = _ghost != null ? _ghost.rectTransform.position : Vector3.zero;
        // The ghost holds the level's band across the glide by moving with the
        // track's own motion: the world distance the content moves per scroll
        // unit, so any slot pitch gives the same screen speed.
        Vector3 worldPitch = _track.Content.TransformVector(Vector3.right * _track.Pitch);
        // The ghost moves by (level - ViewCenterFor(level) - startOffset) pitches. With oldHighest
        // 10, startOffset is 0 and levels 10 to 3 give 0, so the ghost stays on screen. At level 2
        // the view stops at 3, giving -1, so the ghost slides one pitch.
        float startOffset = oldHighest - ViewCenterFor(oldHighest);
        // The duration grows with the levels dropped but is clamped. 12 levels give 0.96 s; 5 give
        // 0.4, raised to 0.9; 50 give 4, cut to 3.5.
        float duration = Mathf.Clamp((oldHighest - newHighest) * _glideDurationPerLevel,
            _glideMinDuration, _glideMaxDuration);

        _tween = _track.Follow(oldHighest, newHighest, duration, _glideEase, level =>
        {
            if (_ghost != null)
                _ghost.rectTransform.position = ghostStart + worldPitch * (level - ViewCenterFor(level) - startOffset);
            // Rounding and clamping keep the passed level within the glide's range even if the
            // eased value overshoots.
            int passing = Mathf.Clamp(Mathf.RoundToInt(level), newHighest, oldHighest);
            if (_ghostLabel != null)
                _ghostLabel.text = passing.ToString();
            StepTo(passing);
        }).OnComplete(Settle);
    }

    /// <summary>The scroll offset the view centers at for a reference level; it never goes below level 3.</summary>
    private static float ViewCenterFor(float level) => Mathf.Max(level, 3f);

    // Walks the shown top level down to the given level one step at a time;
    // each passed slot fades to its look in the state one step later.
    private void StepTo(int level)
    {
        // This only walks downward. Repeated calls with the same or a higher level do nothing, so
        // per-frame updates never repeat a fade.
        while (_shownHighest > level)
        {
            // left is the level that stops being the top in this step.
            int left = _shownHighest--;
            // The score of the state before the relevel is kept at every step; only the top level
            // changes.
            LevelSelectorState played = _before.WithHighest(_shownHighest, _before.highestLevelScore);
            FadeSlot(left, played);
            FadeSlot(_shownHighest, played);
            _track.SetRenderState(played, this);
            _track.GetRailView(_shownHighest)?.FadeFromCompleted(_lookFadeDuration);
        }
    }

    private void FadeSlot(int level, LevelSelectorState state)
    {
        LevelSlot slot = LevelSelectorViewModel.SlotAt(state, _track.Decider.Ranks, level);
        if (slot.kind == LevelSlotKind.Level)
            _track.GetSlotView(level)?.FadeToLook(slot.look, _lookFadeDuration);
    }

    private void Settle()
    {
        // The last update may round to a level above the target, so the walk is finished here
        // before the note shows.
        StepTo(_after.highestUnlockedLevel);
        ShowNote(_before, _after);
        if (_ghost == null)
        {
            Finish();
            return;
        }
        CanvasGroup ghostGroup = _ghost.GetComponent<CanvasGroup>();
        // SetUpdate(true) runs on unscaled time, as the note countdown does, so a zero time scale
        // does not stall the fade.
        _tween = ghostGroup.DOFade(0f, _ghostFadeDuration).SetUpdate(true).SetLink(gameObject)
            .OnComplete(Finish);
    }

    // The ghost is a plain Image copying the slot's circle, wrapped in a
    // CanvasGroup so it fades as one unit.
    private Image CreateGhost(LevelSelectorSlotView slot)
    {
        RectTransform parent = _track.Content.parent as RectTransform;
        Image circle = slot.CircleRectTransform.GetComponent<Image>();
        GameObject go = new GameObject("RelevelGhost",
            typeof(RectTransform), typeof(Image), typeof(CanvasGroup));
        // The ghost must not catch clicks meant for the track beneath it.
        go.GetComponent<CanvasGroup>().blocksRaycasts = false;
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.SetAsLastSibling();
        // The size is scaled by the ratio of world scales. A 100-wide circle at scale 0.5 under a
        // parent at scale 1 gives a 50-wide ghost.
        rt.sizeDelta = slot.CircleRectTransform.rect.size *
                       (slot.CircleRectTransform.lossyScale.x / parent.lossyScale.x);
        rt.position = slot.CircleRectTransform.position;
        Image ghostImage = go.GetComponent<Image>();
        ghostImage.raycastTarget = false;
        if (circle != null)
        {
            ghostImage.sprite = circle.sprite;
            ghostImage.color = circle.color;
        }
        // The ghost carries a copy of the slot's level number.
        if (slot.LevelText != null)
        {
            _ghostLabel = Instantiate(slot.LevelText, rt);
            _ghostLabel.transform.position = slot.LevelText.transform.position;
            _ghostLabel.transform.localScale = Vector3.one *
                                               (slot.LevelText.transform.lossyScale.x / rt.lossyScale.x);
            _ghostLabel.raycastTarget = false;
        }
        return ghostImage;
    }

    // The note's template takes {0} the new top level and {1} the old one.
    private void ShowNote(LevelSelectorState before, LevelSelectorState after)
    {
        if (_note == null)
            return;
        string template = LocalizationManager.instance.GetLocalizedValue(NOTE_KEY);
        _note.text = string.Format(template, after.highestUnlockedLevel, before.highestUnlockedLevel);
        FadeNote(1f);
        // The hold counts from the start of the fade-in. 0.4 + 6 means 6.4 s pass before the
        // fade-out begins.
        _noteHoldLeft = _noteFadeDuration + _noteHoldDuration;
    }

    private void FadeNote(float alpha)
    {
        // Killing the running fade lets the new one start from the current alpha.
        _noteTween?.Kill(false);
        // Going away: make sure no tooltip is left behind hovering.
        if (alpha <= 0f && _infoTooltip != null)
            _infoTooltip.HideDescription();
        // The note and its icon fade as one unit, in one tween.
        _noteTween = DOTween.To(NoteAlpha, SetNoteAlpha, alpha, _noteFadeDuration)
            .SetUpdate(true).SetLink(gameObject);
    }

    private float NoteAlpha() => _noteGroup != null ? _noteGroup.alpha : _note != null ? _note.alpha : 0f;

    private void SetNoteAlpha(float alpha)
    {
        if (_noteGroup != null)
        {
            _noteGroup.alpha = alpha;
            // At zero alpha the group stops catching the pointer, so a hidden note takes no hover
            // or clicks.
            _noteGroup.blocksRaycasts = alpha > 0f;
        }
        else if (_note != null)
            _note.alpha = alpha;
    }

    private bool NoteHovered()
    {
        if (_noteGroup == null)
            return false;
        Canvas canvas = _noteGroup.GetComponentInParent<Canvas>();
        // For overlay canvases the camera passed to RectangleContainsScreenPoint must be null.
        Camera cam = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        foreach (RectTransform rect in _noteGroup.GetComponentsInChildren<RectTransform>())
            if (RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition, cam))
                return true;
        return false;
    }

    // A new selection move interrupts the animation.
    private void Cancel(LevelSelectorState previous, LevelSelectorState current)
    {
        // OnFinished is raised only when an animation was actually interrupted.
        if (_tween == null)
            return;
        Cancel();
        OnFinished?.Invoke();
    }

    private void Cancel()
    {
        if (_tween == null)
            return;
        // Kill(false) skips OnComplete, so neither Glide nor Settle follows a cancel.
        _tween.Kill(false);
        _tween = null;
        DestroyGhost();
        _track.ClearRenderState(this);
    }

    private void DestroyGhost()
    {
        if (_ghost != null)
        {
            Destroy(_ghost.gameObject);
            _ghost = null;
            _ghostLabel = null;
        }
    }

    private void Finish()
    {
        // The tween is cleared first so IsPlaying is already false when OnFinished listeners run.
        _tween = null;
        DestroyGhost();
        _track.ClearRenderState(this);
        OnFinished?.Invoke();
    }
}
