/*
 * Animates a score gain that stays within the same highest level. Once the track's scroll has
 * played out, it grows the fill on the rail after the highest unlocked level from the old progress
 * to the new, flashes it and pulses that level's circle. It follows the same pattern as
 * LevelUnlockAnimation: the track is held on the before state while _sequence runs, and Cancel or
 * Finish release it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ProgressAnimation : MonoBehaviour
{
    [SerializeField] private LevelSelectorTrack _track;
    [SerializeField] private float _fillDuration = 0.5f;
    [SerializeField] private Ease _fillEase = Ease.OutCubic;
    [SerializeField] private Color _flashColor = Color.white;
    [SerializeField] private float _flashDuration = 0.12f;
    [SerializeField] private float _pulseScale = 0.15f;
    [SerializeField] private float _pulseDuration = 0.3f;

    private Sequence _sequence;

    public event Action OnFinished;

    public bool IsPlaying => _sequence != null && _sequence.IsActive() && _sequence.IsPlaying();

    private void Awake()
    {
        if (_track == null)
        {
            _track = GetComponentInParent<LevelSelectorTrack>() ?? GetComponentInChildren<LevelSelectorTrack>(true);
        }

        _track.OnProgressChanged += Play;
        _track.OnSelectionMoved += Cancel;
    }

    private void OnDestroy()
    {
        _track.OnProgressChanged -= Play;
        _track.OnSelectionMoved -= Cancel;
        _sequence?.Kill();
    }

    private void Play(LevelSelectorState before, LevelSelectorState after)
    {
        Cancel();

        // Returns when the highest level changed or the score did not rise, so only a higher score
        // on the same level animates here.
        if (after.highestUnlockedLevel != before.highestUnlockedLevel
            || after.highestLevelScore <= before.highestLevelScore)
        {
            return;
        }

        _track.SetRenderState(before, this);

        _sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        _sequence.AppendInterval(_track.ScrollDuration + 0.05f);
        _sequence.AppendCallback(() => Grow(before, after));
    }

    private void Grow(LevelSelectorState before, LevelSelectorState after)
    {
        LevelSelectorRailView rail = _track.GetRailView(after.highestUnlockedLevel);
        LevelSelectorSlotView newSlot = _track.GetSlotView(after.highestUnlockedLevel);
        Image fill = rail != null ? rail.ProgressFill : null;

        if (fill == null)
        {
            Finish();
            return;
        }

        Color litColor = fill.color;
        fill.gameObject.SetActive(true);
        // Starts from the old value so the bar grows instead of jumping; scores of 20 to 60 tween
        // from 0.25 to 0.75.
        fill.fillAmount = LevelSelectorViewModel.Progress(before);

        Sequence sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        sequence.Append(fill
            .DOFillAmount(LevelSelectorViewModel.Progress(after), _fillDuration)
            .SetEase(_fillEase));
        sequence.Append(fill.DOColor(_flashColor, _flashDuration));
        sequence.Append(fill.DOColor(litColor, _flashDuration));

        if (newSlot != null)
        {
            // Join runs the punch alongside the fade back to litColor; at 0.3 s it outlasts the
            // 0.12 s fade, which lengthens the sequence.
            sequence.Join(newSlot.CircleRectTransform.DOPunchScale(Vector3.one * _pulseScale, _pulseDuration, 4, 0.5f));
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

        // Kill(false) skips OnComplete, so the render state is cleared here and OnFinished is not
        // raised.
        _sequence.Kill(false);
        _sequence = null;
        _track.ClearRenderState(this);
    }

    private void Finish()
    {
        _sequence = null;
        _track.ClearRenderState(this);
        OnFinished?.Invoke();
    }
}
