/*
 * Plays a rank-up moment over a level selector track using DOTween sequences that run on unscaled
 * time. Awake subscribes to the track's rank-up and selection-moved events. Play checks that the
 * rank really changes, pins the track's render state and waits before calling Moment. Moment
 * builds one timeline around a clone of the held badge placed on an overlay. Land hands the view
 * back to the track, and either Finish or Cancel ends the run and calls the track's
 * NotifyRankUpFinished. The fields _sequence, _flying, _backdrop and _nextRestScale carry state
 * between these steps.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Drives the rank-up beat: the held badge scales up to the front, the badge swap
// plays (shared BadgeEvolution visual), the next badge exits, the rank name swaps,
// and the badge flies back to its place. The track keeps rendering the
// before-state until the badge lands.
public class RankUpAnimation : MonoBehaviour
{
    /// <summary>
    /// Also true during Play's initial wait, because _sequence then holds the delay sequence.
    /// </summary>
    public bool IsPlaying => _sequence != null && _sequence.IsActive() && _sequence.IsPlaying();

    /// <summary>
    /// Raised only from Finish, so neither a cancelled run nor a run rejected in Play raises it.
    /// </summary>
    public event Action OnFinished;

    [SerializeField] private LevelSelectorTrack _track;

    // Everything above the track: a child canvas parented by code when left empty, so the lift
    // works without prefab wiring. Holds the dim backdrop and the flying badge.
    [SerializeField] private RectTransform _overlay;

    /// <summary>
    /// Holds the current timeline, first the delay and then Moment's sequence. Cancel treats a
    /// non-null value as a run in progress.
    /// </summary>
    private DG.Tweening.Sequence _sequence;
    private Image _backdrop;
    /// <summary>
    /// The clone exists from Moment until DestroyFlying or Cancel removes it.
    /// </summary>
    private LevelSelectorBadgeView _flying;

    private void Awake()
    {
        if (_track == null)
        {
            // Looks in parents first, then in children including inactive ones. With no track
            // found, the subscriptions below throw.
            _track = GetComponentInParent<LevelSelectorTrack>()
                     ?? GetComponentInChildren<LevelSelectorTrack>(true);
        }

        _track.OnRankUpStarted += Play;
        _track.OnSelectionMoved += Cancel;
    }

    private void OnDestroy()
    {
        _track.OnRankUpStarted -= Play;
        _track.OnSelectionMoved -= Cancel;
        _sequence?.Kill();
    }

    private void Play(LevelSelectorState before, LevelSelectorState after)
    {
        // A new rank-up tears down any running one first, and the track is notified for it.
        Cancel();

        TrainingProgressionRankDecision oldDecision = _track.Decider.Decide(before.highestUnlockedLevel);
        TrainingProgressionRankDecision newDecision = _track.Decider.Decide(after.highestUnlockedLevel);
        // Bails out when there is no next rank or the held rank does not change. The track is
        // still notified so it is not left waiting.
        if (!oldDecision.HasNextRank || newDecision.currentRank == oldDecision.currentRank)
        {
            Debug.LogWarning($"RankUpAnimation: no rank change between highest {before.highestUnlockedLevel} and " +
                             $"{after.highestUnlockedLevel} (held '{oldDecision.currentRank?.id}' -> '{newDecision.currentRank?.id}').", this);
            _track.NotifyRankUpFinished();
            return;
        }

        // Hold the old layout until the badge lands.
        _track.SetRenderState(before, this);

        // Positions are captured only after the track's scroll time plus 0.05 s; for example, a
        // 0.3 s scroll means Moment runs at 0.35 s.
        _sequence = DOTween.Sequence()
            .SetUpdate(true)
            .SetLink(gameObject)
            .AppendInterval(_track.ScrollDuration + 0.05f)
            .AppendCallback(() => Moment(before, oldDecision));
    }

    private void Moment(LevelSelectorState before, TrainingProgressionRankDecision oldDecision)
    {
        EnsureOverlay();

        LevelSelectorBadgeView held = _track.HeldBadge;
        // The rail just below the next rank's level. When it is missing, the fill step is skipped.
        LevelSelectorRailView heldRail = _track.GetRailView(oldDecision.nextRankLevel - 1);
        Image heldFill = heldRail != null ? heldRail.ProgressFill : null;

        held.ResetHover();
        Vector3 restScale = held.RectTransform.localScale;
        // Rest scales are recorded before any tween runs, so Land and Cancel can restore the next
        // badge.
        _nextRestScale = _track.NextBadge.RectTransform.localScale;

        // Clone the held slot onto the overlay; the clone exists only for the moment.
        _flying = Instantiate(held, _overlay);
        _flying.name = "RankUpBadge";
        // Centred anchors, then a world-space position copy, place the clone exactly over the held
        // slot.
        _flying.RectTransform.anchorMin = _flying.RectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        _flying.RectTransform.position = held.RectTransform.position;
        _flying.RectTransform.localScale = restScale;
        FlyingGroup().blocksRaycasts = false;
        _flying.Show(oldDecision.currentRank);
        _flying.SetLevelLabelVisible(false);
        // The real slot is hidden so only the clone is visible during the moment.
        held.gameObject.SetActive(false);

        Vector3 position = held.RectTransform.position;
        Color backdropOff = new Color(_backdropColor.r, _backdropColor.g, _backdropColor.b, 0f);
        _backdrop.color = backdropOff;
        _backdrop.gameObject.SetActive(true);

        Sequence moment = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);

        // The held rail fills before the badge rises.
        if (heldFill != null)
        {
            heldFill.gameObject.SetActive(true);
            moment.Append(heldFill.DOFillAmount(1f, _fillDuration).SetEase(Ease.OutCubic));
        }

        // Backdrop, lift, and next-badge exit all start together.
        moment.Append(_backdrop.DOColor(_backdropColor, _liftDuration * 0.6f));
        // The clone moves to the overlay's pivot while growing to _centerScale times its rest
        // scale.
        moment.Join(_flying.RectTransform.DOMove(_overlay.position, _liftDuration).SetEase(_liftEase));
        moment.Join(_flying.RectTransform.DOScale(restScale * _centerScale, _liftDuration).SetEase(_liftEase));
        moment.Join(_track.NextBadge.RectTransform.DOScale(0f, _nextExitDuration).SetEase(Ease.InBack));

        moment.AppendInterval(_preEvolveHold);
        Evolve(moment, oldDecision);
        moment.AppendInterval(_holdDuration);

        // The clone returns to the held slot's saved position while the backdrop fades back to
        // alpha 0.
        moment.Append(_flying.RectTransform.DOMove(position, _flyDuration).SetEase(_flyEase));
        moment.Join(_flying.RectTransform.DOScale(restScale, _flyDuration).SetEase(_flyEase));
        moment.Join(_backdrop.DOColor(backdropOff, _flyDuration));
        // Land hands over before the punch, so the punch plays on the track's own held badge. The
        // clone is destroyed only once the punch ends.
        moment.AppendCallback(Land);
        moment.Append(_track.HeldBadge.RectTransform.DOPunchScale(Vector3.one * _landPunch, 0.4f, 6, 0.6f));
        moment.AppendCallback(DestroyFlying);
        moment.OnComplete(Finish);

        _sequence = moment;
    }

    // Plays the badge's evolution from the old rank's visual to the new one. With no
    // evolution to drive, the visual swaps inline.
    private void Evolve(Sequence moment, TrainingProgressionRankDecision oldDecision)
    {
        TrainingProgressionRank oldRank = oldDecision.currentRank;
        TrainingProgressionRank newRank = oldDecision.nextRank;

        BadgeEvolution evolution = _flying.Visual != null ? _flying.Visual.GetComponent<BadgeEvolution>() : null;
        // Timeline length so far, used as the start time for the name fade. With defaults and a
        // fill, this is 0.95 + 0.25 = 1.2 s.
        float evolveStart = moment.Duration(true);
        if (evolution != null)
        {
            moment.Append(evolution.Build(oldRank.visual, newRank.visual));
        }
        else
        {
            moment.AppendCallback(() => _flying.Show(newRank));
        }

        // The name fades out and back in with the new rank's name, starting with the evolution.
        TMP_Text nameText = _flying.NameText;
        if (nameText == null)
        {
            return;
        }

        // The name fades out over _nameFade, swaps text, then fades in over twice that time. With
        // defaults that is 0.15 + 0.3 s. Inserted tweens can lengthen the timeline, so the hold
        // appended after Evolve waits for them.
        moment.Insert(evolveStart, DOTween.To(
            () => nameText.alpha,
            alpha => nameText.alpha = alpha,
            0f, _nameFade));
        moment.InsertCallback(evolveStart + _nameFade, () => nameText.text = newRank.LocalizedName);
        moment.Insert(evolveStart + _nameFade, DOTween.To(
            () => nameText.alpha,
            alpha => nameText.alpha = alpha,
            1f, _nameFade * 2f));
    }

    // The track's held badge takes over from the clone: the clone fades away and
    // the next rank's slot scales back in.
    private void Land()
    {
        _backdrop.gameObject.SetActive(false);
        // Releases the pinned before-state so the track renders the new rank.
        _track.ClearRenderState(this);

        if (_flying != null)
        {
            // The fade is linked to the clone, so it dies with it when DestroyFlying runs.
            FlyingGroup().DOFade(0f, _handoffFade).SetUpdate(true).SetLink(_flying.gameObject);
        }

        // The next slot pops back from zero to the scale Moment recorded.
        _track.NextBadge.RectTransform.localScale = Vector3.zero;
        _track.NextBadge.RectTransform.DOScale(_nextRestScale, 0.3f)
            .SetEase(Ease.OutBack)
            .SetUpdate(true)
            .SetLink(gameObject);
    }

    private void EnsureOverlay()
    {
        if (_overlay == null)
        {
            // A code-built overlay stretches across the root canvas of the track.
            Canvas root = _track.GetComponentInParent<Canvas>().rootCanvas;
            GameObject overlayObject = new GameObject("RankUpOverlay", typeof(RectTransform));
            _overlay = overlayObject.GetComponent<RectTransform>();
            _overlay.SetParent(root.transform, false);
            _overlay.anchorMin = Vector2.zero;
            _overlay.anchorMax = Vector2.one;
            _overlay.offsetMin = _overlay.offsetMax = Vector2.zero;
        }

        // Done on every run so the overlay draws above siblings added since.
        _overlay.SetAsLastSibling();

        if (_backdrop == null)
        {
            // Reuses the first Image under the overlay, inactive ones included, before building
            // one.
            _backdrop = _overlay.GetComponentInChildren<Image>(true);
            if (_backdrop == null)
            {
                GameObject backdropObject = new GameObject("Backdrop", typeof(RectTransform), typeof(Image));
                RectTransform backdropRect = backdropObject.GetComponent<RectTransform>();
                backdropRect.SetParent(_overlay, false);
                backdropRect.anchorMin = Vector2.zero;
                backdropRect.anchorMax = Vector2.one;
                backdropRect.offsetMin = backdropRect.offsetMax = Vector2.zero;
                _backdrop = backdropObject.GetComponent<Image>();
            }

            _backdrop.gameObject.SetActive(false);
        }

        // As first child, the backdrop renders beneath the clone.
        _backdrop.transform.SetAsFirstSibling();
    }

    private CanvasGroup FlyingGroup()
    {
        // Adds a CanvasGroup on first use; Moment and Land both go through here.
        if (!_flying.TryGetComponent(out CanvasGroup group))
        {
            group = _flying.gameObject.AddComponent<CanvasGroup>();
        }

        return group;
    }

    private void DestroyFlying()
    {
        if (_flying == null)
        {
            return;
        }

        Destroy(_flying.gameObject);
        _flying = null;
    }

    // A selection move while the moment plays interrupts it and restores the track.
    private void Cancel(LevelSelectorState previous, LevelSelectorState current)
    {
        Cancel();
    }

    private void Cancel()
    {
        if (_sequence == null)
        {
            return;
        }

        // Cancel kills the timeline, removes the clone, hides the backdrop and restores the next
        // badge's scale. It then releases the render state and notifies the track, but does not
        // raise OnFinished.
        _sequence.Kill();
        _sequence = null;

        DestroyFlying();
        if (_backdrop != null)
        {
            _backdrop.gameObject.SetActive(false);
        }

        // Stops Land's pop-in tween before forcing the rest scale.
        _track.NextBadge.RectTransform.DOKill();
        _track.NextBadge.RectTransform.localScale = _nextRestScale;
        _track.ClearRenderState(this);
        _track.NotifyRankUpFinished();
    }

    private void Finish()
    {
        // Clearing _sequence makes IsPlaying false and turns a later Cancel into a no-op.
        _sequence = null;
        OnFinished?.Invoke();
        _track.NotifyRankUpFinished();
    }

    [SerializeField] private Color _backdropColor = new Color(0f, 0f, 0f, 0.65f);

    [SerializeField] private float _fillDuration = 0.35f;

    [SerializeField] private float _liftDuration = 0.6f;

    [SerializeField] private Ease _liftEase = Ease.OutBack;

    /// <summary>
    /// Multiplies the rest scale at the centre; a rest scale of 1 gives 2.5.
    /// </summary>
    [SerializeField] private float _centerScale = 2.5f;

    [SerializeField] private float _nextExitDuration = 0.25f;

    [SerializeField] private float _preEvolveHold = 0.25f;

    [SerializeField] private float _nameFade = 0.15f;

    [SerializeField] private float _holdDuration = 1.2f;

    [SerializeField] private float _flyDuration = 0.5f;

    [SerializeField] private Ease _flyEase = Ease.InOutCubic;

    /// <summary>
    /// Peak extra scale added on every axis by the landing punch.
    /// </summary>
    [SerializeField] private float _landPunch = 0.3f;

    [SerializeField] private float _handoffFade = 0.25f;

    /// <summary>
    /// Stays Vector3.one until Moment first records the next badge's scale.
    /// </summary>
    private Vector3 _nextRestScale = Vector3.one;
}
