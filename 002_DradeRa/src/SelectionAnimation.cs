using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Cross-fades the two slots involved in an ordinary selection change: the
/// previously selected level fades to the look the new state gives it and the
/// newly selected one fades to its selected look, then pops. While another
/// owner controls the track's render state nothing is played.
/// </summary>
public class SelectionAnimation : MonoBehaviour
{
    [SerializeField] private LevelSelectorTrack _track;
    [SerializeField] private float _fadeDuration = 0.25f;
    [SerializeField] private float _popDuration = 0.35f;
    [SerializeField] private float _punch = 0.18f;

    private Sequence _sequence;

    private void Awake()
    {
        if (_track == null)
            _track = GetComponentInParent<LevelSelectorTrack>() ?? GetComponentInChildren<LevelSelectorTrack>(true);
        _track.OnSelectionMoved += Play;
    }

    private void OnDestroy()
    {
        _track.OnSelectionMoved -= Play;
        _sequence?.Kill();
    }

    private void Play(LevelSelectorState previous, LevelSelectorState current)
    {
        // This animation's own render state is released before the owner check below. That way the
        // check sees only other owners.
        if (_sequence != null)
        {
            // A move arriving mid-animation drops the unfinished one.
            _sequence.Kill();
            _sequence = null;
            _track.ClearRenderState(this);
        }
        if (_track.RenderOverrideOwner != null)
            return; // another animation controls the render state

        // The track keeps showing the previous state until the fades bring the slots to their new
        // looks.
        _track.SetRenderState(previous, this);
        LevelSelectorSlotView toSlot = _track.GetSlotView(current.selectedLevel);

        if (toSlot == null)
        {
            // The track is still moving toward the destination; play once it
            // lands on its slot.
            _sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject)
                .AppendInterval(_track.ScrollDuration + 0.05f)
                .AppendCallback(() => Transition(previous, current));
        }
        else
        {
            Transition(previous, current);
        }
    }

    private void Transition(LevelSelectorState previous, LevelSelectorState current)
    {
        LevelSelectorSlotView fromSlot = _track.GetSlotView(previous.selectedLevel);
        LevelSelectorSlotView toSlot = _track.GetSlotView(current.selectedLevel);
        IReadOnlyList<TrainingProgressionRank> ranks = _track.Decider.Ranks;

        Sequence sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        // Either fade is skipped when its slot view is not present; the sequence then holds only
        // what exists.
        if (fromSlot != null)
            sequence.Join(fromSlot.FadeToLook(
                LevelSelectorViewModel.SlotAt(current, ranks, previous.selectedLevel).look, _fadeDuration));
        if (toSlot != null)
        {
            sequence.Join(toSlot.FadeToLook(
                LevelSelectorViewModel.SlotAt(current, ranks, current.selectedLevel).look, _fadeDuration));
            // Append runs the pop after both joined fades end.
            sequence.Append(toSlot.PopIn(_popDuration, _punch));
        }
        // The render state is handed back only when the sequence completes; a kill in Play
        // releases it there instead.
        sequence.OnComplete(() =>
        {
            _sequence = null;
            _track.ClearRenderState(this);
        });
        _sequence = sequence;
    }
}
