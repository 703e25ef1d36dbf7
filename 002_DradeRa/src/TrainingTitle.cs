/*
 * Wraps a training key and exposes the settings of the definition that TrainingDatabase holds for
 * it. Assigning trainingKey, directly or through either non-default constructor, looks up the
 * definition and rebuilds the list of champions that may be played. The accessors then read that
 * definition, or return a fallback such as _MAX, None, an empty string or true when no definition
 * was found. Mode-specific values come from the definition's SURVIVAL or TRAINING entry, chosen by
 * EasingUtil.IsSurvival on the key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrainingTitle
{
    /// <summary>
    /// The default constructor leaves this at _MAX and never loads a definition.
    /// </summary>
    private TrainingKey _trainingKey = TrainingKey._MAX;
    private TrainingDefinitionSO _trainingDefinitionSo;
    /// <summary>
    /// The same instance is returned by ForcedPlayableChampionList, so callers holding it see it
    /// refilled on each key assignment.
    /// </summary>
    private List<ChampionKey> _forcedPlayableChampionList = new List<ChampionKey>();
    public TrainingDefinitionSO DefinitionSO => _trainingDefinitionSo;


    public TrainingTask trainingTask => _trainingDefinitionSo != null ? _trainingDefinitionSo.Task : TrainingTask._MAX;
    public TrainingTaskV2 trainingTaskV2 => _trainingDefinitionSo != null ? _trainingDefinitionSo.TaskV2 : TrainingTaskV2._MAX;
    public TrainingSkill trainingSkill => _trainingDefinitionSo != null ? _trainingDefinitionSo.Skill : TrainingSkill._MAX;
    public TrainingSkillFlags trainingSkillFlags => _trainingDefinitionSo != null ? _trainingDefinitionSo.SkillFlags : TrainingSkillFlags.None;
    public TrainingFilter trainingFilter => _trainingDefinitionSo != null ? _trainingDefinitionSo.Filter : TrainingFilter._MAX;

    public string sceneName
    {
        get
        {
            // A non-empty scene name on the definition wins; otherwise the V2 task picks the
            // scene. With no definition the task is _MAX, which gives WarmupScene; a task with no
            // case here gives an empty string.
            if (_trainingDefinitionSo != null && !string.IsNullOrEmpty(_trainingDefinitionSo.SceneName))
            {
                return _trainingDefinitionSo.SceneName;
            }
            
            switch (trainingTaskV2)
            {
                case TrainingTaskV2._MAX:
                case TrainingTaskV2.Warmup:
                    return "WarmupScene";
                case TrainingTaskV2.Microgame:
                case TrainingTaskV2.MicrogamePro:
                    return "MicrogameScene";
            }

            return "";
        }
    }
    public SpellType summonerSpellsFlags => _trainingDefinitionSo != null ? _trainingDefinitionSo.GetDefinition(CurrentMode).SummonerSpellsFlags : SpellType.None;

    public TrainingKey trainingKey
    {
        get => _trainingKey;
        // Every assignment, even of the same key, repeats the lookup and rebuilds the champion
        // list.
        set
        {
            _trainingKey = value;
            SetTrainingDefinition();
        }
    }

    private TaskModes CurrentMode => EasingUtil.IsSurvival(_trainingKey) ? TaskModes.SURVIVAL : TaskModes.TRAINING;

    public LevelingType Leveling => _trainingDefinitionSo != null ? _trainingDefinitionSo.GetDefinition(CurrentMode).Leveling : LevelingType.None;
    public bool HasLevels => Leveling == LevelingType.Leveling;
    /// <summary>
    /// Example: SingleLevel gives 1, Leveling gives 10, and any other type, including None when no
    /// definition exists, gives 0.
    /// </summary>
    public int AuthoredLevels => Leveling == LevelingType.SingleLevel ? 1 : Leveling == LevelingType.Leveling ? 10 : 0;
    public string SurvivalResultKey => _trainingDefinitionSo != null ? _trainingDefinitionSo.GetDefinition(CurrentMode).SurvivalResultKey : "";
    public bool DescendingOrderByScoreInRanking => _trainingDefinitionSo != null ? _trainingDefinitionSo.GetDefinition(CurrentMode).DescendingOrderByScore : true;
    public List<ChampionKey> ForcedPlayableChampionList => _forcedPlayableChampionList;
    public bool IsDefaultChampionSO => _trainingDefinitionSo != null && _trainingDefinitionSo.IsDefaultChampionSO;
    /// <summary>
    /// The lambda reads the definition and mode when it is invoked, so it follows later key changes
    /// rather than the key at the time it was obtained.
    /// </summary>
    public Delegates.StringIntDelegate ScoreRepresentationFunction => (score) => _trainingDefinitionSo != null ? _trainingDefinitionSo.GetFormattedScore(score, CurrentMode) : score.ToString();
    /// <summary>
    /// Gives an empty string when there is no definition, when the current-mode definition is null,
    /// or when it has no ScoreUnits.
    /// </summary>
    public Delegates.StringDelegate ScoreUnitsFunction => () => _trainingDefinitionSo == null ? "" : _trainingDefinitionSo.GetDefinition(CurrentMode)?.ScoreUnits != null ? _trainingDefinitionSo.GetDefinition(CurrentMode).ScoreUnits.GetUnit() : "";
    /// <summary>
    /// True if any bit is shared; for example, flags A|B tested against B|C gives true.
    /// </summary>
    public bool HasSkill(TrainingSkillFlags aSkill) => (trainingSkillFlags & aSkill) != 0;
    public bool HasSkill(TrainingSkillV2 trainingSkillV2) => (trainingSkillFlags & trainingSkillV2.ToFlags()) != 0;
    /// <summary>
    /// Counts set bits, so a definition with three skill flags gives 3.
    /// </summary>
    public int GetSkillCount() => EasingUtil.GetBitCount((int)trainingSkillFlags);

    public TrainingTitle() { }
    public TrainingTitle(TrainingKey newTrainingKey) => trainingKey = newTrainingKey;
    /// <summary>
    /// Copies only the key, so the definition and the champion list are looked up again instead of
    /// being shared with the source.
    /// </summary>
    public TrainingTitle(TrainingTitle trainingTitle) => trainingKey = trainingTitle.trainingKey;


    private void SetTrainingDefinition()
    {
        // Clearing first means a failed lookup or an unhandled selection mode leaves the list
        // empty rather than holding the previous key's champions.
        _forcedPlayableChampionList.Clear();

        #region Trying to get TrainingDefinition

        _trainingDefinitionSo = TrainingDatabase.GetTraining(_trainingKey);

        if (_trainingDefinitionSo == null)
        {
            Debug.LogError($">>>Training Key not initialized correctly! Target Key: {_trainingKey}");
            return;
        }

        #endregion
        
        // Manual copies the definition's own list; the other modes query ChampionManager.
        switch (_trainingDefinitionSo.ChampionSelectionMode)
        {
            case ChampionSelectionMode.Manual:
                _forcedPlayableChampionList.AddRange(_trainingDefinitionSo.ForcedPlayableChampions);
                break;
            case ChampionSelectionMode.MeleeChampions:
                ForcedPlayableMeleeChampion();
                break;
            case ChampionSelectionMode.RangedChampions:
                ForcedPlayableRangedChampion();
                break;
            case ChampionSelectionMode.ByRole:
                ForcedPlayableChampionByRole(_trainingDefinitionSo.ForcedRole);
                break;
            case ChampionSelectionMode.ChampionsWithAimAbilities:
                ForcedPlayableChampionsWithAimAbilities();
                break;

            default:
                Debug.LogError($">>>Unhandled ChampionSelectionMode: {_trainingDefinitionSo.ChampionSelectionMode} on {_trainingKey}");
                return;
        }
    }

    private void ForcedPlayableMeleeChampion()
    {
        foreach (var ch in ChampionManager.GetPlayableMeleeChampions())
        {
            // Enum.Parse throws when a keyName matches no ChampionKey member, leaving the list
            // holding only the entries added so far.
            _forcedPlayableChampionList.Add(Enum.Parse<ChampionKey>(ch.keyName));
        }
    }

    private void ForcedPlayableRangedChampion()
    {
        var rangedChampions = ChampionManager.GetPlayableRangedChampions();
        for (int i = 0, l = rangedChampions.Count; i < l; i++)
        {
            _forcedPlayableChampionList.Add(Enum.Parse<ChampionKey>(rangedChampions[i].keyName));
        }
    }

    private void ForcedPlayableChampionByRole(Role role)
    {
        var rolesChampions = ChampionManager.GetPlayableChampionsByRole(role);
        for (int i = 0, l = rolesChampions.Count; i < l; i++)
        {
            _forcedPlayableChampionList.Add(Enum.Parse<ChampionKey>(rolesChampions[i].keyName));
        }
    }

    private void ForcedPlayableChampionsWithAimAbilities()
    {
        // These are already ChampionKey values, so no parsing is needed.
        _forcedPlayableChampionList.AddRange(ChampionManager.GetPlayableChampionsKeysWithAimAbilities());
    }
}
