/*
 * Describes one training as an asset: identity, scene and prefabs, categorization, champion rules
 * and a list of per-mode settings. A runtime _currentMode, set through SetCurrentMode, decides
 * which TrainingModes entry Show and LevelData read. TrainingDatabase hands out copies, so the
 * mode can differ per caller without touching the asset. Mode lookups match on TrainingModes.Mode
 * and take the first entry found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "New TrainingDefinitionSO", menuName = "Training/TrainingDefinitionSO")]
public class TrainingDefinitionSO : ScriptableObject
{

    [Header("Identity")]
    [Tooltip("This must match the TrainingKey enum string exactly (e.g. 'AIM_BOOSTER')")]
    [SerializeField] private string _key;
    [SerializeField] private string _databaseKey;

    [Header("Visuals & Logic")]
    [SerializeField] private string _sceneName;
    [SerializeField] private GameObject _managerPrefab; // Parametros de entrenamiento

    [Tooltip("Modular DradeRa prefab. When set, this is used instead of Manager Prefab.")]
    [SerializeField] private GameObject _brainPrefab; // Training Logic Prefab

    [SerializeField] private TrainingTutorial _tutorial;
    [SerializeField] private Sprite _cardImage;

    [Space(10)]
    [SerializeField][Header("Categorization")]
    private TrainingTask _trainingTask;
    [SerializeField] private TrainingSkill _trainingSkill;
    [SerializeField] private TrainingFilter _trainingFilter;
    [SerializeField] private TrainingTaskV2 _trainingTaskV2;
    [SerializeField] private TrainingSkillFlags _trainingSkillFlags;


    [SerializeField]
    [Header("Champion Configuration")]
    [Space(10)]
    private ChampionSelectionMode _championSelectionMode;
    [SerializeField] private List<ChampionKey> _forcedPlayableChampions = new List<ChampionKey>();
    [SerializeField] private Role _forcedRole;
    [SerializeField] private bool _isDefaultChampionSO = false;

    /// <summary>
    /// Each entry ties a TaskModes value to its scoring settings, level data and optional DradeRa
    /// brain; the methods below search this list by Mode.
    /// </summary>
    [SerializeField]
    [Space(10)]
    [Header("Mode Configurations")]
    [Tooltip("Define settings for specific modes here.")]
    private List<TrainingModes> _trainingModes = new List<TrainingModes>();
    // Hidden runtime state
    private TaskModes _currentMode = TaskModes.TRAINING;

    // Properties
    public string Key => _key;
    public string DatabaseKey => _databaseKey;
    public string SceneName => _sceneName;
    public GameObject ManagerPrefab => _managerPrefab;
    public GameObject BrainPrefab => _brainPrefab;
    public TrainingTutorial Tutorial => _tutorial;
    public Sprite CardImage => _cardImage;
    public TrainingTask Task => _trainingTask;
    public TrainingTaskV2 TaskV2 => _trainingTaskV2;
    public TrainingSkill Skill => _trainingSkill;
    public TrainingSkillFlags SkillFlags => _trainingSkillFlags;
    public TrainingFilter Filter => _trainingFilter;
    public ChampionSelectionMode ChampionSelectionMode => _championSelectionMode;
    public List<ChampionKey> ForcedPlayableChampions => _forcedPlayableChampions;
    public Role ForcedRole => _forcedRole;
    public bool IsDefaultChampionSO => _isDefaultChampionSO;

    public TaskModes CurrentMode => _currentMode;
    public List<TrainingModes> TrainingModes => _trainingModes;
    /// <summary>
    /// Goes through GetDefinition, so a mode without an entry reports the first entry's EnableMode.
    /// </summary>
    public bool Show => GetDefinition(_currentMode).EnableMode;
    /// <summary>
    /// True once any entry has a DradeRa brain assigned; null entries are skipped.
    /// </summary>
    public bool HasCustomMode => _trainingModes.Any(x => x != null && x.DradeRa != null);
    /// <summary>
    /// Unlike Show, this has no fallback: it is null when the current mode has no entry.
    /// </summary>
    public TrainingParentSO LevelData => GetLevelData(_currentMode);

    public TrainingTask GetTask()
    {
        return this._trainingTask;
    }

    public void SetCurrentMode(TaskModes mode)
    {
        _currentMode = mode;
    }

    public bool ShowMode(TaskModes mode)
    {
        return GetDefinition(mode).EnableMode;
    }

    public bool HasMode(TaskModes mode)
    {
        // Checks entries directly, with none of GetDefinition's fallback to the first mode.
        return _trainingModes.Any(x => x.Mode == mode);
    }

    /// <summary>
    /// Returns the first entry matching the mode, or else the first entry's definition, e.g. asking
    /// for SURVIVAL when only TRAINING is defined returns TRAINING's settings; null if there are no
    /// entries.
    /// </summary>
    public LevelingDefinition GetDefinition(TaskModes modes)
    {
        // Use LINQ to find the first instance matching the type
        var def = _trainingModes.FirstOrDefault(x => x.Mode == modes);
        if (def != null)
        {
            return def.Definition;
        }
        // Fallback: Return the first defined mode or null
        return _trainingModes.Count > 0 ? _trainingModes[0].Definition : null;
    }

    /// <summary>
    /// Null when no entry has this mode or its entry has no brain.
    /// </summary>
    public DradeRa.DradeRa GetBrain(TaskModes mode)
    {
        var def = _trainingModes.FirstOrDefault(x => x.Mode == mode);
        return def?.DradeRa;
    }

    public TrainingParentSO GetLevelData(TaskModes mode)
    {
        var def = _trainingModes.FirstOrDefault(x => x.Mode == mode);
        return def?.LevelData;
    }

    /// <summary>
    /// Only replaces data on an existing entry; for a mode with no entry the call does nothing.
    /// </summary>
    public void SetLevelData(TrainingParentSO data, TaskModes mode)
    {
        var def = _trainingModes.FirstOrDefault(x => x.Mode == mode);
        if (def != null)
        {
            def.LevelData = data;
        }
    }

    /// <summary>
    /// Creates a new instance of the LevelData for the current mode.
    /// Returns null if no level data is assigned for this mode.
    /// </summary>
    public TrainingParentSO GetNewLevelDataInstance()
    {
        // Only the runtime type of the current mode's data is used; the new object comes from its
        // parameterless constructor, so no field values are copied.
        var currentData = LevelData;
        if (currentData == null) return null;

        // Create new instance of the same concrete type
        return (TrainingParentSO)Activator.CreateInstance(currentData.GetType());
    }

    /// <summary>
    /// Looks up only the exact mode: no entry logs an error and returns an empty string, and an
    /// entry without a ScoreRepresentation prints the raw number, e.g. 42 as "42".
    /// </summary>
    public string GetFormattedScore(int score, TaskModes modes)
    {
        var def = _trainingModes.FirstOrDefault(x => x.Mode == modes);
        if (def == null)
        {
            Debug.LogError(">>>TrainingDefinitionSO: get formatted score no mode");
            return "";
        }

        if (def.Definition.ScoreRepresentation == null)
        {
            return score.ToString();
        }

        return def.Definition.ScoreRepresentation.RepresentScore(score);
    }

    /// <summary>
    /// Adds the survival suffix at most once, e.g. "AIM_BOOSTER" becomes "AIM_BOOSTER_SURVIVAL",
    /// while a key already containing it is returned unchanged; other modes get the key as is.
    /// </summary>
    public string GetKeyFromMode(TaskModes mode)
    {
        if (mode == TaskModes.SURVIVAL)
        {
            if (_key.Contains("_SURVIVAL")) return _key;
            return _key + "_SURVIVAL";
        }
        return _key;
    }

    /// <summary>
    /// A _key that matches no TrainingKey name yields TrainingKey._MAX.
    /// </summary>
    public TrainingKey GetTrainingKey()
    {
        if (Enum.TryParse(_key, out TrainingKey trainingKey))
        {
            return trainingKey;
        }
        return TrainingKey._MAX;
    }
}

/// <summary>
/// [SerializeReference] lets LevelData keep a subclass instance with its concrete type.
/// </summary>
[Serializable]
public class TrainingModes
{
    public TaskModes Mode;
    public LevelingDefinition Definition;
    [SerializeReference]
    public TrainingParentSO LevelData;
    public DradeRa.DradeRa DradeRa;
}
