using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The level selector: a windowed strip of pooled slots and rails, every slot's look chosen
/// by LevelSelectorViewModel. Owns the scroll, the pool and the badges, arrows and chips
/// outside the strip.
/// </summary>
public class LevelSelectorTrack : MonoBehaviour
{
    /// <summary>
    /// Localization keys; each format string takes the level number as {0}.
    /// </summary>
    private const string JUMP_TO_HIGHEST_KEY = "TRAINING_CONFIG.LEVEL_SELECTOR_JUMP_TO_HIGHEST";
    private const string BACK_TO_SELECTED_KEY = "TRAINING_CONFIG.LEVEL_SELECTOR_BACK_TO_SELECTED";
    /// <summary>
    /// Extra slots kept on each side of the five visible ones, so circles exist before they scroll
    /// into view.
    /// </summary>
    private const int POOL_MARGIN = 2;
    /// <summary>
    /// Speed, squared in the checks, below which a released strip counts as at rest and snaps.
    /// </summary>
    private const float SNAP_VELOCITY = 40f;

    [SerializeField] private float _pitch = 112f;
    [Tooltip("Space between a rail's ends and the circles on either side")]
    [SerializeField] private float _railGap = 6f;

    [Header("Strip")]
    [SerializeField] private LevelSelectorScroller _scroller;
    [SerializeField] private RectTransform _content;
    [SerializeField] private LevelSelectorSlotView _slotTemplate;
    [SerializeField] private LevelSelectorRailView _railTemplate;
    [SerializeField] private RectTransform _nextBadgeSlot;
    [Header("Outside the strip")]
    [SerializeField] private LevelSelectorBadgeView _heldBadge;
    [SerializeField] private LevelSelectorBadgeView _nextBadge;
    [SerializeField] private Button _leftArrow, _rightArrow;
    [SerializeField] private Button _jumpChip;
    [SerializeField] private TMP_Text _jumpChipText;
    [SerializeField] private Button _selectedChip;
    [SerializeField] private TMP_Text _selectedChipText;
    [SerializeField] private float _scrollDuration = 0.35f;
    [SerializeField] private Ease _scrollEase = Ease.OutCubic;
    [Header("Chip jumps: accelerate, race, brake")]
    [SerializeField] private Ease _jumpEase = Ease.InOutQuart;
    [SerializeField] private float _jumpDurationPerLevel = 0.07f;
    [SerializeField] private float _jumpMinDuration = 0.5f;
    [SerializeField] private float _jumpMaxDuration = 1.8f;
    [SerializeField] private float _nextBadgePinnedOffset = 90f;

    // All data lives in LevelSelectorState (selection, centre, high-water level, high-water
    // level score). The decision — where ranks sit — is a pure function of the top level, so
    // it's derived from that state rather than stored beside it.
    public LevelSelectorState State { get; private set; }
    public LevelSelectorLayout Layout { get; private set; }
    public TrainingProgressionRankDecision Decision { get; private set; }

    /// <summary>
    /// The state the strip and badges are drawn from: the override set by SetRenderState,
    /// or State when there is none.
    /// </summary>
    public LevelSelectorState RenderState => _renderOverride ?? State;
    public LevelSelectorLayout RenderLayout { get; private set; }
    public TrainingProgressionRankDecision RenderDecision { get; private set; }

    public float ScrollDuration => _scrollDuration;
    public LevelSelectorBadgeView HeldBadge => _heldBadge;
    public LevelSelectorBadgeView NextBadge => _nextBadge;
    public RectTransform Content => _content;
    public float Pitch => _pitch;

    /// <summary>True while the strip still moves under its own momentum after a release, or is
    /// being dragged — displayed rows then are only an approximation.</summary>
    public bool IsScrolling => IsTweening || _scroller.IsDragging || _scroller.velocity.sqrMagnitude > SNAP_VELOCITY * SNAP_VELOCITY;

    /// <summary>The level the strip is centered on; equals the displayed center level at rest.</summary>
    public float ViewCenter => 1 - _content.anchoredPosition.x / _pitch;

    // The scene's .asset, lazy. A test injects its own before Show (no scene, no asset):
    public ITrainingProgressionRankDecider Decider
    {
        // Loads on first use, so a decider assigned before that wins.
        get => _decider ??= TrainingProgressionRankSO.Load();
        set => _decider = value;
    }
    private ITrainingProgressionRankDecider _decider;

    /// <summary>Fires with (before, after) when a Move changes the selected level — navigation, a
    /// chip jump, or a clicked level. Fires right after the scroll starts; subscribers
    /// that want to animate the selection in step use the matching duration getter.</summary>
    public event Action<LevelSelectorState, LevelSelectorState> OnSelectionMoved;

    /// <summary>Fires with (before, after) from PlayLevelUnlock, once the new state is shown.</summary>
    public event Action<LevelSelectorState, LevelSelectorState> OnLevelUnlocked;

    /// <summary>
    /// Fires with (before, after) from PlayProgress, once the new state is shown.
    /// </summary>
    public event Action<LevelSelectorState, LevelSelectorState> OnProgressChanged;

    /// <summary>
    /// Fires with (before, after) from PlayRankUp. Every subscriber must reply with
    /// NotifyRankUpFinished when its choreography settles — OnRankUpFinished is withheld
    /// until the last reply. With no listener, PlayRankUp warns and finishes at once.
    /// </summary>
    public event Action<LevelSelectorState, LevelSelectorState> OnRankUpStarted;

    /// <summary>Fires with (before, after) once after every OnRankUpStarted listener has replied.</summary>
    public event Action<LevelSelectorState, LevelSelectorState> OnRankUpFinished;

    /// <summary>
    /// Fires with (before, after) from PlayRelevel, once the new state is shown.
    /// </summary>
    public event Action<LevelSelectorState, LevelSelectorState> OnRelevelStarted;

    public bool HasRelevelListener => OnRelevelStarted != null;

    // Only fills empty fields, so a deliberate reassignment sticks.
    private void OnValidate()
    {
        AutoWire();
    }

    private void AutoWire()
    {
        if (_scroller == null)
            _scroller = GetComponentInChildren<LevelSelectorScroller>(true);
        if (_scroller != null && _content == null)
            _content = _scroller.content;
        if (_content != null)
        {
            if (_slotTemplate == null)
                _slotTemplate = _content.GetComponentInChildren<LevelSelectorSlotView>(true);
            if (_railTemplate == null)
                _railTemplate = _content.GetComponentInChildren<LevelSelectorRailView>(true);
        }
        foreach (var badge in GetComponentsInChildren<LevelSelectorBadgeView>(true))
        {
            // Slot copies of the badge are skipped so only the outside badges are wired.
            if (badge.GetComponentInParent<LevelSelectorSlotView>() != null) continue; // a copy in content, not the outside one
            if (_heldBadge == null && badge.name.Contains("Held")) _heldBadge = badge;
            if (_nextBadge == null && badge.name.Contains("Next")) _nextBadge = badge;
        }
        if (_nextBadgeSlot == null)
        {
            var slot = transform.Find("NextBadgeSpace");
            if (slot != null) _nextBadgeSlot = slot as RectTransform;
        }
        // Arrows and chips are found by name among the parent's buttons.
        foreach (var button in (transform.parent != null ? transform.parent : transform).GetComponentsInChildren<Button>(true))
        {
            if (button.GetComponentInParent<LevelSelectorSlotView>() != null) continue; // a level circle, not chrome
            if (_leftArrow == null && button.name.Contains("Left")) _leftArrow = button;
            if (_rightArrow == null && button.name.Contains("Right")) _rightArrow = button;
            if (_jumpChip == null && button.name.Contains("Jump")) _jumpChip = button;
            if (_selectedChip == null && button.name.Contains("Selected")) _selectedChip = button;
        }
        if (_jumpChip != null && _jumpChipText == null)
            _jumpChipText = _jumpChip.GetComponentInChildren<TMP_Text>(true);
        if (_selectedChip != null && _selectedChipText == null)
            _selectedChipText = _selectedChip.GetComponentInChildren<TMP_Text>(true);
    }

    private void Awake()
    {
        AutoWire();
        // Templates stay hidden; pooled copies are activated as they are acquired.
        _slotTemplate.gameObject.SetActive(false);
        _railTemplate.gameObject.SetActive(false);

        // The wheel steps a level at a time through OnWheel instead of scrolling freely.
        _scroller.scrollSensitivity = 0;
        _scroller.movementType = ScrollRect.MovementType.Unrestricted;
        // Wheel down scrolls one level right. It goes through Show, not Move, because the centre
        // moves but the selection does not.
        _scroller.OnWheel += delta => Show(LevelSelectorViewModel.Scroll(State, delta < 0 ? 1 : -1), animate: true);
        _leftArrow?.onClick.AddListener(() => Move(LevelSelectorViewModel.Step(State, -1)));
        _rightArrow?.onClick.AddListener(() => Move(LevelSelectorViewModel.Step(State, +1)));
        _jumpChip?.onClick.AddListener(() => Move(LevelSelectorViewModel.Select(State, State.highestUnlockedLevel), jump: true));
        _selectedChip?.onClick.AddListener(() => Move(LevelSelectorViewModel.Select(State, State.selectedLevel), jump: true));
    }

    // ---------- External interface ----------

    /// <summary>
    /// Render `state` as given, no rank-up detection — a revisit shows what the records hold.
    /// animate scrolls there; jump picks the chip-jump easing; without animate
    /// the view snaps and the strip rebuilds on the spot.
    /// </summary>
    public void Show(LevelSelectorState state, bool animate = false, bool jump = false)
    {
        // Decision and Layout are derived from the incoming state before anything is drawn, and
        // the render layout follows them.
        Decision = Decider.Decide(state.highestUnlockedLevel);
        State = state;
        Layout = LevelSelectorViewModel.Build(state, Decision, Decider.Ranks);
        RebuildRenderLayout();
        if (animate)
        {
            ScrollTo(state.centerLevel, jump);
        }
        else
        {
            SetContentCenter(state.centerLevel);
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }
        // rebuild even if the window happens to be unchanged
        _stripWindowStart = int.MinValue;
        RefreshStrip();
        // Without animation the arrows switch instantly so a snap shows no stale transition.
        RenderOutside(instant: !animate);
    }

    /// <summary>Navigation: show the target, announcing a selection change.</summary>
    public void Move(LevelSelectorState target, bool jump = false)
    {
        var before = State;
        Show(target, animate: true, jump);
        // Captured before Show, which replaces State; only a changed selection is announced.
        if (target.selectedLevel != before.selectedLevel)
            OnSelectionMoved?.Invoke(before, target);
    }

    /// <summary>
    /// Show `after` animated and announce the score change.
    /// </summary>
    public void PlayProgress(LevelSelectorState before, LevelSelectorState after)
    {
        Show(after, animate: true);
        OnProgressChanged?.Invoke(before, after);
    }

    /// <summary>
    /// Show `after` animated and announce the newly unlocked level.
    /// </summary>
    public void PlayLevelUnlock(LevelSelectorState before, LevelSelectorState after)
    {
        Show(after, animate: true);
        OnLevelUnlocked?.Invoke(before, after);
    }

    /// <summary>
    /// Show `after` animated and announce the relevel.
    /// </summary>
    public void PlayRelevel(LevelSelectorState before, LevelSelectorState after)
    {
        Show(after, animate: true);
        OnRelevelStarted?.Invoke(before, after);
    }

    /// <summary>
    /// Play the rank-up choreography over a move the caller has already saved. The rank-up
    /// finishes once every performer has replied with NotifyRankUpFinished; nobody listening
    /// is a configuration error and gets a warning.
    /// </summary>
    public void PlayRankUp(LevelSelectorState before, LevelSelectorState after)
    {
        Show(after, animate: true);
        if (OnRankUpStarted == null)
        {
            Debug.LogWarning($"{nameof(LevelSelectorTrack)}: rank up played with no listener.", this);
            OnRankUpFinished?.Invoke(before, after);
            return;
        }
        // The pending pair and count are set before the event fires, so a listener that replies
        // synchronously is counted.
        _pendingRankUp = (before, after);
        // One reply is expected per delegate; a subscriber added twice must reply twice.
        _rankUpsInFlight = OnRankUpStarted.GetInvocationList().Length;
        OnRankUpStarted(before, after);
    }

    // Replies still outstanding for the current rank-up; a reply with none outstanding is ignored.
    private int _rankUpsInFlight;
    private (LevelSelectorState Before, LevelSelectorState After) _pendingRankUp;

    /// <summary>Each subscriber calls this on its own choreography's last beat.
    /// Fires OnRankUpFinished once all have replied.</summary>
    public void NotifyRankUpFinished()
    {
        // Replies after the count hits zero, or with none pending, do nothing, so OnRankUpFinished
        // fires at most once per PlayRankUp.
        if (_rankUpsInFlight <= 0)
            return;
        if (--_rankUpsInFlight == 0)
            OnRankUpFinished?.Invoke(_pendingRankUp.Before, _pendingRankUp.After);
    }

    /// <summary>The performer holding the render override; null when none is active.</summary>
    public object RenderOverrideOwner { get; private set; }

    /// <summary>
    /// Render `state` in the strip and outside without touching the records. owner identifies
    /// who holds the override, so nobody else clears it.
    /// </summary>
    public void SetRenderState(LevelSelectorState state, object owner)
    {
        // Takes ownership unconditionally; a later caller replaces an earlier owner.
        RenderOverrideOwner = owner;
        ApplyRenderOverride(state);
    }

    /// <summary>Drop the override, but never another performer's.</summary>
    public void ClearRenderState(object owner)
    {
        // Reference comparison: only the current owner can clear.
        if (RenderOverrideOwner != owner)
            return;
        RenderOverrideOwner = null;
        ApplyRenderOverride(null);
    }

    private void ApplyRenderOverride(LevelSelectorState? state)
    {
        _renderOverride = state;
        RebuildRenderLayout();
        _stripWindowStart = int.MinValue;
        RefreshStrip();
        RenderOutside();
    }

    private LevelSelectorState? _renderOverride;

    private void RebuildRenderLayout()
    {
        // With an override the render decision and layout come from it; otherwise they alias the
        // recorded ones.
        if (_renderOverride is { } s)
        {
            RenderDecision = Decider.Decide(s.highestUnlockedLevel);
            RenderLayout = LevelSelectorViewModel.Build(s, RenderDecision, Decider.Ranks);
        }
        else
        {
            RenderDecision = Decision;
            RenderLayout = Layout;
        }
    }

    /// <summary>
    /// Whether slots show their past-rank markers. Applied at once to every pooled slot,
    /// and to each slot as the strip refreshes.
    /// </summary>
    public bool PastRanksVisible { get; private set; }
    public void SetPastRanksVisible(bool visible)
    {
        if (PastRanksVisible == visible)
            return;
        PastRanksVisible = visible;
        foreach (var view in _slots.Values)
            view.SetPastRankVisible(visible);
    }

    /// <summary>The currently pooled slot view for `level`, or null. Stable across a window rebuild for that level.</summary>
    public LevelSelectorSlotView GetSlotView(int level)
        => _slots.TryGetValue(level, out var view) ? view : null;

    /// <summary>The currently pooled rail view after `afterLevel`, or null.</summary>
    public LevelSelectorRailView GetRailView(int afterLevel)
        => _rails.TryGetValue(afterLevel, out var view) ? view : null;

    // ---------- Update ----------

    private void Update()
    {
        // Order matters: clamp the position, size content for it, refresh the window, then fit
        // rails and the badge to the new slots.
        ClampLeftEdge();
        GrowContent();
        RefreshStrip();
        FitRails();
        PositionNextBadge();
        if (_jumpChip != null)
            LevelSelectorFadeToggle.On(_jumpChip).SetVisible(LevelSelectorViewModel.JumpChipVisible(State, ViewCenter));
        if (_selectedChip != null)
            LevelSelectorFadeToggle.On(_selectedChip).SetVisible(LevelSelectorViewModel.SelectedChipVisible(State, ViewCenter));

        // At rest off a snap point, glide to the nearest one.
        if (IsTweening || _scroller.IsDragging || _scroller.velocity.sqrMagnitude > SNAP_VELOCITY * SNAP_VELOCITY)
            return;
        var snapped = Mathf.RoundToInt(ViewCenter);
        // Also re-shows when the strip is already centred but State records another centre, so
        // State catches up with a drag.
        if (Mathf.Abs(ViewCenter - snapped) > 0.001f || snapped != State.centerLevel)
            Show(new LevelSelectorState(State.selectedLevel, snapped, State.highestUnlockedLevel, State.highestLevelScore), animate: true);
    }

    private float ContentX(int level) => (level - 1 + POOL_MARGIN) * _pitch + _pitch * 0.5f;

    // Keep the content from being pulled past its left edge.
    private void ClampLeftEdge()
    {
        // Content x above -2 * pitch would put the centre below level 3, the minimum that
        // LevelSelectorState allows.
        float minX = -POOL_MARGIN * _pitch;
        if (_content.anchoredPosition.x <= minX)
            return;
        _scroller.StopMovement();
        _content.anchoredPosition = new Vector2(minX, _content.anchoredPosition.y);
    }

    private void GrowContent()
    {
        // Width keeps a few levels of room right of the view centre so scrolling right never hits
        // the end of the content.
        float width = (ViewCenter + 4f + 2f + POOL_MARGIN) * _pitch;
        if (_content.sizeDelta.x < width)
            _content.sizeDelta = new Vector2(width, _content.sizeDelta.y);
    }

    private void SetContentCenter(float level)
    {
        _scroller.StopMovement();
        GrowContent();
        var pos = _content.anchoredPosition;
        pos.x = -(level - 1) * _pitch;
        _content.anchoredPosition = pos;
    }

    private Tween _scrollTween;

    private bool IsTweening => _scrollTween != null && _scrollTween.IsActive() && _scrollTween.IsPlaying();

    private void ScrollTo(int level, bool jump = false)
    {
        _scrollTween?.Kill();
        _scrollTween = null;
        _scroller.StopMovement();
        // Already there: the old tween is killed and nothing new starts.
        if (Mathf.Approximately(ViewCenter, level))
            return;
        // A chip jump sizes its own path; nav and wheel keep the uniform glide.
        var duration = _scrollDuration;
        var ease = _scrollEase;
        if (jump)
        {
            // Example: a 20-level jump at 0.07 s per level is 1.4 s, inside the 0.5 to 1.8 s
            // clamp.
            duration = Mathf.Clamp(Mathf.Abs(level - ViewCenter) * _jumpDurationPerLevel, _jumpMinDuration, _jumpMaxDuration);
            ease = _jumpEase;
        }
        _scrollTween = DOVirtual.Float(ViewCenter, level, duration, SetContentCenter)
            .SetEase(ease)
            .SetUpdate(true)
            .SetLink(gameObject)
            .OnComplete(() =>
            {
                // The last set lands exactly on the level despite easing rounding.
                SetContentCenter(level);
                _scrollTween = null;
            });
    }

    /// <summary>
    /// Direct control of the strip for choreographies that own it. Kills the current move and
    /// drives the center from `from` to `to`, never left of the first center; onUpdate gets
    /// the unclamped value.
    /// </summary>
    public Tween Follow(float from, float to, float duration, Ease ease, Action<float> onUpdate)
    {
        _scrollTween?.Kill();
        _scroller.StopMovement();
        _scrollTween = DOVirtual.Float(from, to, duration, value =>
            {
                // The strip never centres below level 3, the same floor as LevelSelectorState's
                // centre.
                SetContentCenter(Mathf.Max(value, 3f));
                onUpdate?.Invoke(value);
            })
            .SetEase(ease)
            .SetUpdate(true)
            .SetLink(gameObject);
        return _scrollTween;
    }

    // ---------- Strip ----------

    private void RefreshStrip()
    {
        // Example: centre 10 gives window 6 to 14, five visible levels plus two on each side.
        var start = Mathf.RoundToInt(ViewCenter) - 2 - POOL_MARGIN;
        if (start == _stripWindowStart)
            return;
        _stripWindowStart = start;
        var end = start + 5 - 1 + 2 * POOL_MARGIN;

        // Keys are copied because releasing changes the dictionary while iterating.
        foreach (var level in new List<int>(_slots.Keys))
            if (level < start || level > end) ReleaseSlot(level);
        foreach (var level in new List<int>(_rails.Keys))
            if (level < start || level > end) ReleaseRail(level);

        for (var level = start; level <= end; level++)
        {
            // Read the render frame, not State, so the strip matches the badges outside it.
            var slot = LevelSelectorViewModel.SlotAt(RenderState, Decider.Ranks, level);

            // The next rank is shown by the badge outside the strip, not by a slot.
            var hideRank = slot.kind == LevelSlotKind.NextRankBadge && slot.rank == RenderDecision.nextRank;
            if (slot.kind == LevelSlotKind.Empty || hideRank)
            {
                ReleaseSlot(level);
            }
            else
            {
                var view = AcquireSlot(level);
                view.RectTransform.anchoredPosition = new Vector2(ContentX(level), 0);
                view.Show(slot);
                view.SetPastRankVisible(PastRanksVisible);
            }

            // Read off the render frame like the slots above.
      var rail = LevelSelectorViewModel.RailAfter(level);
            if (rail == RailLook.None)
            {
                ReleaseRail(level);
            }
            else
            {
                var view = AcquireRail(level);
                view.RectTransform.anchoredPosition = new Vector2(ContentX(level) + _pitch * 0.5f, 0);
                // Read off the frame, not State: the record's front can stand a level ahead.
                view.Show(rail, level == RenderState.highestUnlockedLevel ? RenderLayout.progress : -1f, level < RenderState.highestUnlockedLevel);
            }
        }
        FitRails();
    }

    /// <summary>
    /// Size each rail to span the gap between its neighbours' circles, less the rail gap
    /// on either side.
    /// </summary>
    private void FitRails()
    {
        foreach (var pair in _rails)
        {
            var afterLevel = pair.Key;
            var start = SlotRadius(afterLevel) + _railGap;
            var end = _pitch - SlotRadius(afterLevel + 1) - _railGap;
            var ring = pair.Value.RectTransform;
            // Clamped at 0 so large circles or a small pitch never give a negative width.
            ring.sizeDelta = new Vector2(Mathf.Max(0, end - start), ring.sizeDelta.y);
            ring.anchoredPosition = new Vector2(ContentX(afterLevel) + (start + end) * 0.5f, ring.anchoredPosition.y);
        }
    }

    // A visible circle sets the radius; otherwise the template slot's width does.
    private float SlotRadius(int level)
        => _slots.TryGetValue(level, out var view) && view.CircleVisible
            ? view.CircleRectTransform.rect.width * 0.5f
            : _slotTemplate.RectTransform.rect.width * 0.5f;

    private readonly Stack<LevelSelectorSlotView> _slotPool = new();
    private readonly Stack<LevelSelectorRailView> _railPool = new();

    private readonly Dictionary<int, LevelSelectorSlotView> _slots = new();
    private readonly Dictionary<int, LevelSelectorRailView> _rails = new();
    private int _stripWindowStart = int.MinValue;

    private LevelSelectorSlotView AcquireSlot(int level)
    {
        if (_slots.TryGetValue(level, out var view))
            return view;
        if (_slotPool.Count == 0)
        {
            view = Instantiate(_slotTemplate, _content);
            // The handler is attached once when the view is created; pooled reuse keeps it and
            // reads State at click time.
            view.OnLevelClicked += (clicked) => Move(LevelSelectorViewModel.Select(State, clicked));
        }
        else
        {
            view = _slotPool.Pop();
        }
        view.name = $"Slot L{level}";
        view.gameObject.SetActive(true);
        _slots[level] = view;
        return view;
    }

    private void ReleaseSlot(int level)
    {
        if (!_slots.TryGetValue(level, out var view))
            return;
        _slots.Remove(level);
        view.gameObject.SetActive(false);
        _slotPool.Push(view);
    }

    private LevelSelectorRailView AcquireRail(int level)
    {
        if (_rails.TryGetValue(level, out var view))
            return view;
        if (_railPool.Count == 0)
            view = Instantiate(_railTemplate, _content);
        else
            view = _railPool.Pop();
        view.name = $"Rail after L{level}";
        view.gameObject.SetActive(true);
        // Set as first sibling so rails draw behind the circles.
        view.transform.SetAsFirstSibling(); // render behind the level circles
        _rails[level] = view;
        return view;
    }

    private void ReleaseRail(int level)
    {
        if (!_rails.TryGetValue(level, out var view))
            return;
        _rails.Remove(level);
        view.gameObject.SetActive(false);
        _railPool.Push(view);
    }

    private void PositionNextBadge()
    {
        if (_nextBadge == null || RenderLayout == null || RenderLayout.nextRank == null)
            return;
        var track = _scroller.transform as RectTransform;
        var naturalX = ContentX(RenderLayout.nextRankLevel) + _content.anchoredPosition.x;
        // The pin point: the badge space if there is one, else just off the track's right edge.
        var pinX = _nextBadgeSlot != null
            ? track.InverseTransformPoint(_nextBadgeSlot.position).x + track.rect.width * track.pivot.x
            : track.rect.width + _nextBadgePinnedOffset;
        // The badge rides with its level until it reaches the pin point, then stays there and
        // shows its level label.
        var pinned = naturalX >= pinX;
        _nextBadge.RectTransform.anchoredPosition = new Vector2(pinned ? pinX : naturalX, _nextBadge.RectTransform.anchoredPosition.y);
        _nextBadge.SetLevelLabelVisible(pinned);
    }

    private void RenderOutside(bool instant = false)
    {
        // The badges follow the render frame; arrows and chips follow State.
        if (RenderLayout.heldRank != null)
            _heldBadge.Show(RenderLayout.heldRank, false, 0);
        else
            _heldBadge.Hide();
        if (RenderLayout.nextRank != null)
            _nextBadge.Show(RenderLayout.nextRank, false, RenderLayout.nextRankLevel);
        else
            _nextBadge.Hide();
        PositionNextBadge();

        if (_leftArrow != null)
            SetArrowInteractable(_leftArrow, Layout.leftArrowEnabled, instant);
        if (_rightArrow != null)
            SetArrowInteractable(_rightArrow, Layout.rightArrowEnabled, instant);

        if (_jumpChipText != null)
            _jumpChipText.text = string.Format(LocalizationManager.instance.GetLocalizedValue(JUMP_TO_HIGHEST_KEY), State.highestUnlockedLevel);
        if (_selectedChipText != null)
            _selectedChipText.text = string.Format(LocalizationManager.instance.GetLocalizedValue(BACK_TO_SELECTED_KEY), State.selectedLevel);
    }

    private static void SetArrowInteractable(Button arrow, bool interactable, bool instant)
    {
        if (instant)
            arrow.SetInteractableInstant(interactable);
        else
            arrow.interactable = interactable;
    }
}
