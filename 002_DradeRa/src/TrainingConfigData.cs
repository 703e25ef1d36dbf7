/*
 * Holds the settings of one training run (level, highest unlocked level, argument dictionary,
 * player champion and callbacks) and loads, saves and clones them. Building from a training key
 * loads saved data through a serializer chosen by the training source. When nothing is saved it
 * falls back to defaults, with the starting level taken from user performance, routine rank or
 * league rank. Loaded arguments are kept only when their key set matches the defaults exactly. The
 * champion falls back to Ezreal when the saved key is unknown. Saving or applying progression
 * writes through the same serializer, then raises the config-updated and card-saved events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrainingConfigData
{   
    public const int DEFAULT_LEVEL = 1;
    public int level;

    // Highest level ever reached/unlocked.
    public int highestUnlockedLevel = DEFAULT_LEVEL;

    public TrainingParentSO levelSO;
    public bool hasToPlayTutorial;

    public TrainingSource trainingSource;

    public ChampionSO championSO;

    public TrainingTitle trainingTitle = new TrainingTitle();

    /// <summary>
    /// Keyed by strings such as TEAM, LANE, MINIMAP.POSITION and ENEMY_SELECTION, and replaced
    /// wholesale by SetDefaultArguments or by a loaded set whose keys match.
    /// </summary>
    public Dictionary<string, object> args = new Dictionary<string, object>();

    public string customSaveStateId;
    public string customSaveOverridesJson;

    public Delegates.VoidVoidDelegate OnLevelChange;
    public Delegates.VoidTDelegate<TrainingConfigData> OnConfigSave;
    public Delegates.VoidTDelegate<ResultData> OnTrainingCompleted;

    /// <summary>
    /// Leaves every field at its initializer and loads nothing; Clone and
    /// GetDefaultTrainingConfigData fill it afterwards.
    /// </summary>
    public TrainingConfigData()
    {
    }

    /// <summary>
    /// Takes the first source that applies: no user or a training without levels gives 1, then a
    /// past performance evaluation, then the weekly routine rank, then the league rank unless
    /// Unranked, otherwise 1.
    /// </summary>
    public static int GetStartingLevel(TrainingKey trainingKey)
    {
        var userData = PlayerDB.userData;
        if (userData is null || !new TrainingTitle(trainingKey).HasLevels)
        {
            return DEFAULT_LEVEL;
        }
        if (userData.performance != null && userData.performance.HasBeenEvaluatedBefore())
        {
            return userData.performance.GetTrainingLevelBasedOnPerformance(trainingKey);
        }
        if (userData.weeklyRoutineUserConfig != null &&
            userData.weeklyRoutineUserConfig.IsRoutineDataSet())
        {
            return GetLevelFromRank(userData.weeklyRoutineUserConfig.Rank);
        }
        LeagueRank currentLolRank = (LeagueRank)userData.lolRank;
        if (currentLolRank != LeagueRank.Unranked)
        {
            return GetLevelFromRank(currentLolRank);
        }
        return DEFAULT_LEVEL;
    }

    public static int GetLevelFromRank(LeagueRank rank)
    {
        // The converter asset is looked up by name on every call.
        RankToLevelConverterSO rankToLevelConverter = ResourcesFactory.Get<RankToLevelConverterSO>("RankToLevelSO");
        return rankToLevelConverter.GetRankLevel(rank);
    }

    public static TrainingConfigData GetDefaultTrainingConfigData(TrainingKey trainingKey)
    {
        // The nested initializer sets trainingKey on the TrainingTitle the field already holds,
        // not a new one; defaults are then computed for that key without reading any save.
        var trainingConfigData = new TrainingConfigData()
        {
            trainingTitle = { trainingKey = trainingKey,},};
        trainingConfigData.SetDefaultTrainingData();
        return trainingConfigData;
    }

    public TrainingConfigData(
        TrainingKey training,
        TrainingSource trainingSource = TrainingSource.UserSelected)
    {
        trainingTitle.trainingKey = training;
        this.trainingSource = trainingSource;
        // Key and source must be set first, because both the serializer and the load key depend on
        // them.
        LoadTrainingProperties();
    }

    public void LoadTrainingProperties()
    {
        LoadTrainingProperties(GetTrainingSerializer());
    }

    private ITrainingSerializer GetTrainingSerializer()
    {
        ITrainingSerializer trainingSerializer;
        // EvaluationRoutine uses the evaluation serializer and every other source uses the
        // Firebase one, so loads and saves of one config go to the same store.
        trainingSerializer = this.trainingSource switch
        {
            TrainingSource.EvaluationRoutine => (ITrainingSerializer)new EvaluationTrainingSerializer(),
            _ => new FirebaseTrainingSerializer(),
        };
        return trainingSerializer;
    }

    private void LoadTrainingProperties(ITrainingSerializer trainingSerializer)
    {
        // Saves are keyed by the base training key, so trainings sharing a base share one save.
        TrainingConfigFileSaveData trainingConfigFileSaveData = trainingSerializer.LoadTraining(EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey));
        if (trainingConfigFileSaveData == null)
        {
            SetDefaultTrainingData();
            return;
        }
        // Survival trainings and trainings without levels restart at 1 whatever level was saved.
        level = (EasingUtil.IsSurvival(trainingTitle.trainingKey) || !trainingTitle.HasLevels) ? DEFAULT_LEVEL
            : trainingConfigFileSaveData.level;
        // Example: saved level 5 with saved highest 3 gives highest 5, so the highest never sits
        // below the level.
        highestUnlockedLevel = Math.Max(level, trainingConfigFileSaveData.highestUnlockedLevel);

        // Any missing or extra key discards the saved arguments in favour of a fresh default set.
        if (CheckLoadedArgumentsMatchDefaultProperties(trainingConfigFileSaveData.args))
        {
            args = trainingConfigFileSaveData.args;
        }
        else
        {
            SetDefaultArguments();
        }

        // No saved champion: use the default, and return so the saved-champion lookup below is
        // skipped.
        if (string.IsNullOrEmpty(trainingConfigFileSaveData.playerChampionKey))
        {
            SetDefaultChampion();
            return;
        }

        // A clone of the looked-up champion is stored; an unknown key falls back to Ezreal below.
        championSO = ChampionManager.GetPlayableChampion(trainingConfigFileSaveData.playerChampionKey)?.Clone();
        if (championSO == null)
        {
            championSO = ChampionManager.GetPlayableChampion(ChampionKey.Ezreal.ToString()).Clone();
        }
    }

    private void SetDefaultTrainingData()
    {
        // The highest unlocked level starts equal to this starting level.
        level = EasingUtil.IsSurvival(trainingTitle.trainingKey)
            ? DEFAULT_LEVEL
            : GetStartingLevel(trainingTitle.trainingKey);
        highestUnlockedLevel = level;
        SetDefaultArguments();
        SetDefaultChampion();
    }

    public void SetSide(MapSide mapSide)
    {
        // Stored as the enum name string, which the matching getter parses back.
        args["TEAM"] = mapSide.ToString();
    }

    public MapSide GetSide()
    {
        return FSConverter.ToEnum("TEAM", args, MapSide.None, true);
    }

    public void SetLane(Lane lane)
    {
        args["LANE"] = lane.ToString();
    }

    public Lane GetLane()
    {
        return FSConverter.ToEnum("LANE", args, Lane.None, true);
    }

    public Minimap GetMinimapPosition()
    {
        return FSConverter.ToEnum("MINIMAP.POSITION", args, Minimap.NONE, true);
    }

    public AIChampion GetAIChampion()
    {
        // The dictionary indexer throws KeyNotFoundException if ENEMY_SELECTION is absent; a
        // present value that is not an AIChampion falls back to Caitlyn.
        AIChampion aiChampionSelected = this.args["ENEMY_SELECTION"] as AIChampion;
        if (aiChampionSelected is not null)
        {
            return aiChampionSelected;
        }

        // FirstOrDefault gives null if Caitlyn is not in the available list.
        return EnemyAIChampionsSO.availableChampionList.FirstOrDefault(champ => champ.championName == ChampionKey.Caitlyn.ToString());
    }

    public void SetAIChampion(AIChampion champion)
    {
        args["ENEMY_SELECTION"] = champion;
    }

    private void SetDefaultArguments()
    {
        args = TrainingConfigArguments.GetDefaultArguments(EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey));
    }

    private void SetDefaultChampion()
    {
        TrainingTaskV2 trainingTask = trainingTitle.trainingTaskV2;
        // A task of _MAX leaves the config with no champion.
        if (trainingTask == TrainingTaskV2._MAX)
        {
            championSO = null;
            return;
        }

        // The first forced champion is used only when the forced list is non-empty and lacks
        // Ezreal; example: forced [A, Ezreal] still gives Ezreal, forced [A] gives A.
        ChampionKey championKey = trainingTitle.ForcedPlayableChampionList.Count > 0 && ! trainingTitle.ForcedPlayableChampionList.Contains(ChampionKey.Ezreal) 
            ? trainingTitle.ForcedPlayableChampionList.First()
            : ChampionKey.Ezreal;
        ChampionSO newChampionSO = ChampionManager.GetPlayableChampion(championKey.ToString());
        if (newChampionSO == null)
        {
            Debug.LogWarning($">>>TrainingConfigData: Champion '{championKey}' not found. Falling back to Ezreal.");
            newChampionSO = ChampionManager.GetPlayableChampion(ChampionKey.Ezreal.ToString());
        }

        // Stays null if even Ezreal is not found.
        championSO = newChampionSO?.Clone();
    }

    public void SetLevel(int newLevel)
    {
        if (trainingTitle.HasLevels)
        {
            // Clamps to [1, highestUnlockedLevel]; example: highest 4, request 7 gives 4, request
            // 0 gives 1. The inner Max keeps the range valid if highest is below 1; trainings
            // without levels take the value as is.
            newLevel = Mathf.Clamp(newLevel, DEFAULT_LEVEL, Mathf.Max(DEFAULT_LEVEL, highestUnlockedLevel));
        }
        level = newLevel;
        // Listeners fire even when the value is unchanged or was clamped.
        OnLevelChange?.Invoke();
    }

    /// <summary>
    /// Compares only the two key sets, in both directions; values are ignored.
    /// </summary>
    private bool CheckLoadedArgumentsMatchDefaultProperties(Dictionary<string, object> loadedArguments)
    {
        var match=true;
        var defaultArguments = TrainingConfigArguments.GetDefaultArguments(EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey));
        foreach (var defaultArgument in defaultArguments)
        {
            if (!loadedArguments.ContainsKey(defaultArgument.Key))
            {
                match = false; 
                break;
            }
        }

        foreach (var loadedArgument in loadedArguments)
        {
            if (!defaultArguments.ContainsKey(loadedArgument.Key))
            {
                match = false; 
                break;
            }
        }

        return match;
    }

    public static TrainingConfigData Clone(TrainingConfigData data)
    {
        TrainingConfigData trainingConfigData = new TrainingConfigData();
        trainingConfigData.level = data.level;
        trainingConfigData.trainingTitle = new TrainingTitle(data.trainingTitle);
        // The copied dictionary lets the clone add or remove keys without touching the source's
        // args, while the values themselves stay shared.
        trainingConfigData.args = new Dictionary<string, object>(data.args);
        trainingConfigData.championSO = data.championSO?.Clone();
        trainingConfigData.customSaveStateId = data.customSaveStateId;
        trainingConfigData.customSaveOverridesJson = data.customSaveOverridesJson;
        trainingConfigData.trainingSource = data.trainingSource;
        trainingConfigData.highestUnlockedLevel = data.highestUnlockedLevel;
        trainingConfigData.hasToPlayTutorial = data.hasToPlayTutorial;
        trainingConfigData.levelSO = data.levelSO;
        trainingConfigData.OnTrainingCompleted = data.OnTrainingCompleted;
        trainingConfigData.OnLevelChange = data.OnLevelChange;
        return trainingConfigData;
    }

    public void SaveTrainingProperties()
    {
        TrainingConfigFileSaveData trainingData = new TrainingConfigFileSaveData(this);
        Debug.Log($">>>Saving training {EasingUtil.GetBaseTrainingKey(trainingData.trainingTitle.trainingKey)} with level {trainingData.level}");
        GetTrainingSerializer().SaveTraining(trainingData);
        // Events fire after the save call returns; the card event receives the base key.
        TrainingConfig.OnTrainingConfigDataUpdated?.Invoke(this);
        TrainingConfigCardSavedEvent.OnSavedTraining?.Invoke(
            EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey));
    }

    public void ApplyProgression(TrainingProgressionOutcome outcome)
    {
        // Never lowers the stored highest, even if the outcome carries a lower one.
        highestUnlockedLevel = Math.Max(highestUnlockedLevel, outcome.newHighestUnlockedLevel);
        TrainingConfigFileSaveData trainingData = new TrainingConfigFileSaveData(this);
        // Only the saved copy takes the new selected level; this object's level field keeps its
        // value.
        trainingData.level = outcome.newSelectedLevel;
        trainingData.highestUnlockedLevel = highestUnlockedLevel;
        Debug.Log($">>>Saving progression for {EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey)}: level {outcome.previousSelectedLevel} -> {outcome.newSelectedLevel}, highest unlocked {outcome.previousHighestUnlockedLevel} -> {highestUnlockedLevel}");
        GetTrainingSerializer().SaveTraining(trainingData);
        TrainingConfig.OnTrainingConfigDataUpdated?.Invoke(this);
        TrainingConfigCardSavedEvent.OnSavedTraining?.Invoke(
            EasingUtil.GetBaseTrainingKey(trainingTitle.trainingKey));
    }

    public void ResetLevelSO() {
        levelSO = null;
    }
}
