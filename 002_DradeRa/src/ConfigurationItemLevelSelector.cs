/*
 * Shows a level selector track for a training whose title has levels and is not survival, and
 * keeps the track and the config's level in step both ways. Initialize rebinds the level-change
 * event and shows the current and highest unlocked levels. It then may replay a stored relevel
 * notice and fetches the player's leaderboard score at the highest level. Selections on the track
 * are written back under a guard flag, so the echoed change event does not re-show the track.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ConfigurationItemLevelSelector : BaseConfigurationItem, IConfigTileHeight, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private LevelSelectorTrack _track;
    [SerializeField] private LevelSelectorFitter _fitter;
    [SerializeField] private RelevelAnimation _relevelAnimation;

    private bool _applyingSelection;

    /// <summary>
    /// Looks for the fitter on this object if none is assigned; returns 0 when there is none.
    /// </summary>
    public float PreferredTileHeight(float width)
    {
        if (_fitter == null)
        {
            _fitter = GetComponent<LevelSelectorFitter>();
        }

        return _fitter != null ? _fitter.PreferredHeightForWidth(width) : 0f;
    }

    private void Awake()
    {
        _track.OnSelectionMoved += OnSelectionMoved;

        if (_relevelAnimation != null)
        {
            _relevelAnimation.OnFinished += OnRelevelShown;
        }
    }

    private void OnDestroy()
    {
        _track.OnSelectionMoved -= OnSelectionMoved;

        if (_relevelAnimation != null)
        {
            _relevelAnimation.OnFinished -= OnRelevelShown;
        }

        if (_trainingConfigData != null)
        {
            _trainingConfigData.OnLevelChange -= OnLevelChange;
        }
    }

    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        // Unhooks from any data bound earlier, so repeated Initialize calls do not stack handlers.
        if (_trainingConfigData != null)
        {
            _trainingConfigData.OnLevelChange -= OnLevelChange;
        }

        base.Initialize(trainingConfigData);

        bool leveled = trainingConfigData.trainingTitle.HasLevels &&
                       !EasingUtil.IsSurvival(trainingConfigData.trainingTitle.trainingKey);
        gameObject.SetActive(leveled);

        // Returns before subscribing, so a hidden item does not listen for level changes.
        if (!leveled)
        {
            return;
        }

        trainingConfigData.OnLevelChange += OnLevelChange;
        _track.Show(new LevelSelectorState(trainingConfigData.level, trainingConfigData.highestUnlockedLevel, 0), false, false);
        PlayPendingRelevel(trainingConfigData);
        LoadHighestLevelScore(trainingConfigData);
    }

    /// <summary>
    /// A notice is played only when it records a drop ending at the current highest unlocked level.
    /// For example, from 7 to 5 plays when the highest is 5, while any other notice is cleared. The
    /// track first jumps to a frame whose highest is fromLevel, then animates to the real state;
    /// OnRelevelShown clears the notice when the animation finishes.
    /// </summary>
    private void PlayPendingRelevel(TrainingConfigData trainingConfigData)
    {
        TrainingKey trainingKey = EasingUtil.GetBaseTrainingKey(trainingConfigData.trainingTitle.trainingKey);
        RelevelNotice notice = FirebaseTrainingConfigs
            .GetTrainingConfiguration(trainingKey, TrainingConfigType.Standard)?.relevelNotice;
        if (notice == null || _relevelAnimation == null)
        {
            return;
        }

        if (notice.toLevel != trainingConfigData.highestUnlockedLevel || notice.fromLevel <= notice.toLevel)
        {
            FirebaseTrainingConfigs.ClearRelevelNotice(trainingKey);
            return;
        }

        LevelSelectorState shown = _track.State;
        LevelSelectorState highFrame = new LevelSelectorState(shown.selectedLevel, notice.fromLevel, notice.fromLevel);
        _track.Show(highFrame, false, false);
        _track.PlayRelevel(highFrame, shown);
    }

    private void OnRelevelShown()
    {
        if (_trainingConfigData != null)
        {
            FirebaseTrainingConfigs.ClearRelevelNotice(_trainingConfigData.trainingTitle.trainingKey);
        }
    }

    /// <summary>
    /// After the await, the result is dropped if the component was destroyed, the bound data
    /// changed, or the track's highest level moved. A null entry leaves the track unchanged.
    /// </summary>
    private async void LoadHighestLevelScore(TrainingConfigData trainingConfigData)
    {
        int highest = trainingConfigData.highestUnlockedLevel;
        LeaderBoardEntry mine = await LeaderBoardClient.GetMyEntryAsync(
            trainingConfigData.trainingTitle.trainingKey, highest);
        if (this == null || _trainingConfigData != trainingConfigData || _track.State.highestUnlockedLevel != highest)
        {
            return;
        }

        if (mine == null)
        {
            return;
        }

        _track.Show(_track.State.WithHighest(highest, mine.score), false, false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _track.SetPastRanksVisible(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _track.SetPastRanksVisible(false);
    }

    /// <summary>
    /// Hides past ranks so they do not stay visible when the item is disabled while hovered.
    /// </summary>
    private void OnDisable()
    {
        _track.SetPastRanksVisible(false);
    }

    private void OnSelectionMoved(LevelSelectorState previous, LevelSelectorState current)
    {
        _applyingSelection = true;
        _trainingConfigData.SetLevel(current.selectedLevel);
        _applyingSelection = false;
    }

    /// <summary>
    /// Ignores the echo of this item's own SetLevel and changes the track already shows.
    /// </summary>
    private void OnLevelChange()
    {
        if (_applyingSelection || _trainingConfigData.level == _track.State.selectedLevel)
        {
            return;
        }

        _track.Show(LevelSelectorViewModel.Select(_track.State, _trainingConfigData.level), false, false);
    }
}
