using System;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

/// <summary>
/// Survival personal-best tile on the training configuration screen. Reads the player's own row
/// off the server leaderboard and formats the score through the TaskModes.SURVIVAL branch of the
/// training definition. When the tile is alone in its row its body stretches over the whole cell
/// and it also shows the rank and the leader's score.
/// </summary>
public class ConfigurationItemSurvivalRecord : BaseConfigurationItem, IConfigTilePlacement
{
    private const string NO_RECORD_KEY = "TRAINING_CONFIG.SURVIVAL_NO_RECORD";
    private const string TOP_SCORE_KEY = "TRAINING_CONFIG.SURVIVAL_TOP_SCORE";
    /// <summary>
    /// Ranking level passed to every survival board read.
    /// </summary>
    private const int SURVIVAL_RANKING_LEVEL = 1;

    [SerializeField] private RectTransform _recordBody;

    [SerializeField] private RectTransform _recordRow;

    [SerializeField] private TMP_Text _recordText;

    // The rank and the leader's score, shown only while the tile is alone in its row.
    [SerializeField] private GameObject _contextRow;

    [SerializeField] private TMP_Text _positionText;

    [SerializeField] private TMP_Text _topScoreText;

    // Scale of the record row while the tile is alone in its row.
    [SerializeField] private float _aloneScale = 1.3f;

    // Font size of the record text while no record exists.
    [SerializeField] private float _noRecordFontSize = 18f;

    private bool _alone;

    // Whether the rank/score line has anything to show.
    private bool _hasContext;
    
    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        base.Initialize(trainingConfigData);

        // Hidden until the record has been loaded.
        _contextRow.SetActive(false);
        // Hidden until the read settles, so a previous value never flashes.
        LevelSelectorFadeToggle.On(_recordRow).SetVisible(false);
        LoadRecord(trainingConfigData, trainingConfigData.trainingTitle.DefinitionSO);
    }

    // Called once it is known whether this tile is alone in its row.
    public void OnTiled(bool aloneInRow)
    {
        _alone = aloneInRow;

        // Alone in the row, the body stretches over the whole cell.
        if (_alone)
        {
            // Anchors run from the existing anchorMin to the top-right, with no size offset, so
            // the body fills the cell.
            _recordBody.anchorMax = Vector2.one;
            _recordBody.sizeDelta = Vector2.zero;
        }

        _recordRow.localScale = Vector3.one * (_alone ? _aloneScale : 1f);

        // The layout pass may come before or after the record loads. Both paths call
        // RefreshContext so the order does not matter.
        RefreshContext();
    }

    /// <param name="trainingConfigData">The configuration the read was started for.</param>
    /// <param name="definition">The training definition, for the human-readable score format.</param>
    private async void LoadRecord(TrainingConfigData trainingConfigData, TrainingDefinitionSO definition)
    {
        if (!TryGetSurvivalKey(definition, out TrainingKey survivalKey))
        {
            ShowRecord(null, definition);
            return;
        }

        LeaderBoardPage page = await LoadBoard(survivalKey);

        // The tile may be gone, or initialized with another configuration, by the time the read settles.
        if (this == null || _trainingConfigData != trainingConfigData)
        {
            return;
        }

        ShowRecord(page, definition);
    }

    /// <summary>
    /// The board key of this training's survival mode.
    /// </summary>
    private static bool TryGetSurvivalKey(TrainingDefinitionSO definition, out TrainingKey survivalKey)
    {
        survivalKey = TrainingKey._MAX;
        if (definition == null)
        {
            return false;
        }

        string key = definition.GetKeyFromMode(TaskModes.SURVIVAL);
        // The mode key must name a TrainingKey value exactly. Otherwise the tile shows the
        // no-record text.
        return Enum.TryParse(key, out survivalKey);
    }

    /// <summary>
    /// The top page of one board, null when the read fails.
    /// </summary>
    private static async Task<LeaderBoardPage> LoadBoard(TrainingKey survivalKey)
    {
        try
        {
            return await LeaderBoardClient.GetAsync(survivalKey, SURVIVAL_RANKING_LEVEL);
        }
        catch (Exception e)
        {
            Debug.LogWarning($">>>{nameof(ConfigurationItemSurvivalRecord)}: Could not read the {survivalKey} board: {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// The record line always; without a record the no-record text is shown instead; the rank and
    /// the leader's score join whenever the page brought them.
    /// </summary>
    private void ShowRecord(LeaderBoardPage page, TrainingDefinitionSO definition)
    {
        LeaderBoardEntry me = page?.me;
        // The first entry is the leader only when the list is non-empty. An empty or missing list
        // gives no leader.
        LeaderBoardEntry leader = page?.entries is { Count: > 0 } ? page.entries[0] : null;

        if (me != null)
        {
            _recordText.text = definition.GetFormattedScore(me.score, TaskModes.SURVIVAL);
        }
        else
        {
            // The smaller font stays set, because this tile never restores it.
            _recordText.fontSize = _noRecordFontSize;
            _recordText.text = LocalizationManager.instance.GetLocalizedValue(NO_RECORD_KEY);
        }

        // A player without a position has no rank to show; a player who leads the board has no
        // other score to compare against.
        bool hasRank = me != null && me.position.HasValue;
        _positionText.gameObject.SetActive(hasRank);
        if (hasRank)
        {
            _positionText.text = $"#{me.position}";
        }

        bool hasLeaderScore = leader != null && !leader.isMe;
        _topScoreText.gameObject.SetActive(hasLeaderScore);
        if (hasLeaderScore)
        {
            string score = definition.GetFormattedScore(leader.score, TaskModes.SURVIVAL);
            // The localized text must hold a {0} placeholder for the score.
            _topScoreText.text = string.Format(LocalizationManager.instance.GetLocalizedValue(TOP_SCORE_KEY), score);
        }

        _hasContext = hasRank || hasLeaderScore;
        RefreshContext();

        LevelSelectorFadeToggle.On(_recordRow).SetVisible(true);
    }

    /// <summary>
    /// The rank/score line is shown only when the tile is alone in its row and has something to show.
    /// </summary>
    private void RefreshContext()
    {
        _contextRow.SetActive(_alone && _hasContext);
    }
}
