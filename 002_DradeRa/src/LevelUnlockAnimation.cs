/*
 * Plays the reveal when the track reports a newly unlocked level. It holds the track on the old
 * state and waits out the track's scroll, then fills the rail into the new level and flashes it.
 * Next it pulses and sonar-rings the new circle, then dims the old circle and marks the rail
 * complete. A single _sequence field holds the running step, first the wait and then the reveal,
 * and Cancel or Finish clear it. Moving the selection cancels the animation without raising
 * OnFinished.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelUnlockAnimation : MonoBehaviour
{
    [SerializeField] private LevelSelectorTrack _track;
    [SerializeField] private float _fillDuration = 0.35f;
    [SerializeField] private Ease _fillEase = Ease.OutCubic;
    [SerializeField] private Color _flashColor = Color.white;
    [SerializeField] private float _flashDuration = 0.15f;
    [SerializeField] private float _punchScale = 0.35f;
    [SerializeField] private float _punchDuration = 0.45f;

    [Header("Sonar rings on the new circle")]
    [SerializeField] private int _sonarPulses = 2;
    [SerializeField] private float _sonarPulseDuration = 0.6f;
    [SerializeField] private float _sonarScale = 2.4f;
    [SerializeField] private Color _sonarColor = new Color(1f, 0.95f, 0.6f, 0.8f);
    [SerializeField] private float _lookFadeDuration = 0.25f;
    [SerializeField] private float _settleDuration = 0.2f;
    [SerializeField] private float _dimDuration = 0.6f;

    [Header("Past the last rank")]
    [SerializeField] private bool _topRankPulse = true;
    [SerializeField] private float _topRankPunch = 0.25f;
    [SerializeField] private float _topRankGlowDuration = 0.2f;

    private Sequence _sequence;

    public event Action OnFinished;

    public bool IsPlaying => _sequence != null && _sequence.IsActive() && _sequence.IsPlaying();

    private void Awake()
    {
        if (_track == null)
        {
            // Falls back to a track in a parent, then in children, including inactive ones.
            _track = GetComponentInParent<LevelSelectorTrack>() ?? GetComponentInChildren<LevelSelectorTrack>(true);
        }

        _track.OnLevelUnlocked += Play;
        _track.OnSelectionMoved += Cancel;
    }

    private void OnDestroy()
    {
        _track.OnLevelUnlocked -= Play;
        _track.OnSelectionMoved -= Cancel;
        _sequence?.Kill();
    }

    private void Play(LevelSelectorState before, LevelSelectorState after)
    {
        // Any running reveal is dropped first, even when the early return below follows.
        Cancel();

        if (after.highestUnlockedLevel <= before.highestUnlockedLevel)
        {
            return;
        }

        // Keeps the track drawing the before state, owned by this component, until Cancel or
        // Finish releases it.
        _track.SetRenderState(before, this);

        // SetUpdate(true) runs the sequence regardless of Time.timeScale, and SetLink kills it
        // along with this GameObject.
        _sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        _sequence.AppendInterval(_track.ScrollDuration + 0.05f);
        _sequence.AppendCallback(() => Reveal(before, after));
    }

    private void Reveal(LevelSelectorState before, LevelSelectorState after)
    {
        int oldLevel = before.highestUnlockedLevel;
        // Only the level right after the old highest is revealed, so the rail animated is the one
        // leaving oldLevel.
        int newLevel = oldLevel + 1;

        LevelSelectorRailView rail = _track.GetRailView(oldLevel);
        LevelSelectorSlotView newSlot = _track.GetSlotView(newLevel);
        LevelSelectorSlotView oldSlot = _track.GetSlotView(oldLevel);
        Image fill = rail != null ? rail.ProgressFill : null;

        // With no fill or target circle there is nothing to draw, but Finish still runs, so the
        // render state is released and listeners get OnFinished.
        if (fill == null || newSlot == null)
        {
            Finish();
            return;
        }

        // The looks come from the after state, so the circles fade to their unlocked appearance.
        LevelLook newLook = LevelSelectorViewModel.SlotAt(after, _track.Decider.Ranks, newLevel).look;
        LevelLook oldLook = LevelSelectorViewModel.SlotAt(after, _track.Decider.Ranks, oldLevel).look;
        // Kept so the flash can return the fill to its original color.
        Color litColor = fill.color;

        fill.gameObject.SetActive(true);

        Sequence sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        sequence.Append(fill
            .DOFillAmount(1f, _fillDuration)
            .SetEase(_fillEase));
        sequence.Append(fill.DOColor(_flashColor, _flashDuration));
        sequence.Append(fill.DOColor(litColor, _flashDuration));

        // The sonar starts when the flash ends, at 0.35 + 2 x 0.15 = 0.65 s with the defaults.
        float sonarStart = _fillDuration + _flashDuration * 2f;
        // Counts the pulses as starting 0.6 of a pulse apart, so the defaults give 1 x 0.6 x 0.6 +
        // 0.6 = 0.96 s.
        float sonarLength = Mathf.Max(0, _sonarPulses - 1) * _sonarPulseDuration * 0.6f + _sonarPulseDuration;
        sequence.InsertCallback(sonarStart, () =>
        {
            newSlot.FadeToLook(newLook, _lookFadeDuration);
            newSlot.Sonar(newLook, _sonarPulses, _sonarPulseDuration, _sonarScale, _sonarColor);
        });
        sequence.Insert(sonarStart, newSlot.CircleRectTransform.DOPunchScale(Vector3.one * _punchScale, _punchDuration, 6, 0.6f));

        float dimStart = sonarStart + _settleDuration;
        sequence.InsertCallback(dimStart, () =>
        {
            if (oldSlot != null)
            {
                oldSlot.FadeToLook(oldLook, _dimDuration);
            }

            rail.FadeToCompleted(_dimDuration);
        });
        // The fades and rings are started from callbacks, so they add no length to the sequence.
        // This empty callback stretches it to the later of the sonar end and the dim end, 1.61 s
        // with the defaults, so OnComplete waits for them.
        sequence.InsertCallback(
            Mathf.Max(sonarStart + Mathf.Max(sonarLength, _lookFadeDuration), dimStart + _dimDuration),
            () => { });

        // Once no rank is left to earn, the held badge glows and punches after everything else.
        if (_topRankPulse && !_track.Decision.HasNextRank && _track.HeldBadge.Visual != null)
        {
            BadgeVisual badge = _track.HeldBadge.Visual;
            sequence.Append(badge.DOFlash(1f, _topRankGlowDuration));
            sequence.Join(_track.HeldBadge.RectTransform.DOPunchScale(Vector3.one * _topRankPunch, _punchDuration, 5, 0.6f));
            sequence.Append(badge.DOFlash(0f, _topRankGlowDuration * 2f));
        }

        sequence.OnComplete(Finish);
        _sequence = sequence;
    }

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

        // Kill(false) skips completion, so Finish does not run and the render state is cleared
        // here instead.
        _sequence.Kill(false);
        _sequence = null;

        // A flash that died mid-pulse must not stay lit.
        if (_track.HeldBadge.Visual != null)
        {
            _track.HeldBadge.Visual.Flash = 0f;
        }

        _track.ClearRenderState(this);
    }

    private void Finish()
    {
        _sequence = null;
        _track.ClearRenderState(this);
        OnFinished?.Invoke();
    }
}
