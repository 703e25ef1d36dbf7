using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The animated level selector inside the results screen. Fades in at the state
/// before the progression, waits for the score to fill, then plays what the applied
/// progression did and fires onFinished once the animation is done.
/// </summary>
public class ResultsProgressionTrack : MonoBehaviour
{
    [SerializeField]
    private LevelSelectorTrack _track;
    [SerializeField]
    private ResultsScoreDisplayer _scoreDisplayer;
    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private float _appearDuration = 0.3f;

    /// <summary>
    /// Set while the presentation coroutine runs; Present stops the old one so onFinished fires
    /// once per Present call.
    /// </summary>
    private Coroutine _presenting;

    private void Awake()
    {
        if (_track == null)
        {
            _track = GetComponentInChildren<LevelSelectorTrack>(true);
        }
        if (_canvasGroup == null && !TryGetComponent(out _canvasGroup))
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        // The track starts invisible and non-interactive until PresentRoutine fades it in.
        _canvasGroup.alpha = 0f;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Present(ResultData result, TrainingProgressionOutcome outcome, Action onFinished)
    {
        gameObject.SetActive(true);
        // Input is blocked until the animation ends, even on a replayed presentation.
        _canvasGroup.blocksRaycasts = false;
        if (_presenting != null)
        {
            StopCoroutine(_presenting);
        }
        _presenting = StartCoroutine(PresentRoutine(result, outcome, onFinished));
    }

    private IEnumerator PresentRoutine(ResultData result, TrainingProgressionOutcome outcome, Action onFinished)
    {
        Task<int> loadBest = LoadHighestLevelBest(result, outcome);
        yield return new WaitUntil(() => loadBest.IsCompleted);
        // A faulted or cancelled lookup counts as a best of 0 and does not stop the animation.
        int best = loadBest.Status == TaskStatus.RanToCompletion ? loadBest.Result : 0;
        int bestAfter = ResultsProgressionMoments.BestAfter(outcome, best, result.score);

        LevelSelectorState before = AtRest(
            outcome.previousSelectedLevel, outcome.previousHighestUnlockedLevel, best);
        LevelSelectorState after = AtRest(
            outcome.newSelectedLevel, outcome.newHighestUnlockedLevel, bestAfter);

        // The track is drawn at the earlier state first so the change can animate away from it.
        _track.Show(before, false, false);

        _canvasGroup.DOKill();
        _canvasGroup.DOFade(1f, _appearDuration).SetUpdate(true).SetLink(gameObject);

        if (_scoreDisplayer != null)
        {
            // The track waits for the score ring to fill before animating the level change.
            yield return new WaitWhile(() => _scoreDisplayer.IsFilling);
        }

        if (Play(before, after))
        {
            // Hold the first frame at rest before animating over it.
            yield return null;
            // Waits for the track's own animation to end: no render override holds it and no
            // scroll is running.
            yield return new WaitUntil(() => _track.RenderOverrideOwner == null && !_track.IsScrolling);
        }

        _canvasGroup.blocksRaycasts = true;
        _presenting = null;
        onFinished?.Invoke();
    }

    private bool Play(LevelSelectorState before, LevelSelectorState after)
    {
        switch (ResultsProgressionMoments.Decide(before, after, _track.Decider))
        {
            case ResultsProgressionMoment.RankUp:
                _track.PlayRankUp(before, after);
                return true;
            case ResultsProgressionMoment.LevelUnlock:
                _track.PlayLevelUnlock(before, after);
                return true;
            case ResultsProgressionMoment.Progress:
                _track.PlayProgress(before, after);
                return true;
            case ResultsProgressionMoment.Move:
                _track.Move(after, false);
                return true;
            default:
                return false;
        }
    }

    // The resting state of the track with a given selected level, highest unlocked
    // level, and recorded score for that highest unlocked level.
    private LevelSelectorState AtRest(int selectedLevel, int highestUnlockedLevel, int highestLevelScore)
    {
        TrainingProgressionRankDecision rank = _track.Decider.Decide(highestUnlockedLevel);
        return new LevelSelectorState(
            selectedLevel,
            LevelSelectorViewModel.RestingCenter(
                selectedLevel, rank),
            highestUnlockedLevel,
            highestLevelScore);
    }

    // The prior score of the highest unlocked level: the previous best when that
    // level was the one played, otherwise the player's leaderboard entry for it
    // (0 without a signed-in user or an entry).
    private static async Task<int> LoadHighestLevelBest(ResultData result, TrainingProgressionOutcome outcome)
    {
        if (outcome.completedLevel == outcome.previousHighestUnlockedLevel)
        {
            // The played level's previous best comes from the result itself; a negative value
            // counts as 0.
            return Math.Max(0, result.previousBestScore);
        }
        if (PlayerDB.userData == null)
        {
            return 0;
        }

        // Resumes on Unity's synchronization context; PresentRoutine polls IsCompleted and does
        // not await.
        var entry = await LeaderBoardClient.GetMyEntryAsync(
            result.trainingTitle.trainingKey, outcome.previousHighestUnlockedLevel);
        return entry?.score ?? 0;
    }
}
