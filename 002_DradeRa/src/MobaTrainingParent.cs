/*
 * Sets up a lane-based training scene on top of TrainingParent. Awake replaces the shared static
 * actor lists, finds the fog-of-war and HUD objects, and subscribes to the player-set event. Start
 * then loads config, modules, the champion, result data, HUD, environment, obstacles and input
 * tracking in a fixed order before notifying the brain runner. Setting the champion through
 * SetChampionPlayer raises an event that wires spell casting, and the summoner-spell swap button
 * then follows the spell caster's state. The static champion, lists and fog reference are shared
 * across instances and cleared in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Unity.VideoHelper;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MobaTrainingParent : TrainingParent
{
    #region VARIABLES

    #region PROTECTED
    /// <summary>
    /// Static, so every training instance reads the same champion; it stays null until set and is
    /// cleared again in OnDestroy.
    /// </summary>
    protected static ChampionController _championPlayer;
    protected MovementRestrictionHandler _movementRestrictionHandler;
    protected Lane _lane;
    protected MapSide _side;
    #endregion PROTECTED

    #region PRIVATE
    private static TerrainMaskController _fogOfWar;
    
    [SerializeField][Header("UI References")]
    private Button swapButton;

    protected HUDController _hudController;
    private SpellCasterManager _spellCaster;
    #endregion PRIVATE

    #region PUBLIC
    /// <summary>
    /// Static event: a subscriber stays attached across instances until it is removed, which is why
    /// OnDisable unsubscribes ConfigureIfChampion.
    /// </summary>
    public static event Action<Actor> OnPlayerControllerSet;

    /// <summary>
    /// These lists are replaced in Awake and set to null in OnDestroy, so they are only usable
    /// while a training instance is alive.
    /// </summary>
    public static List<Actor> allies = new List<Actor>();
    public static List<Actor> enemies = new List<Actor>();
    public static List<Actor> monsters = new List<Actor>();
    #endregion PUBLIC
    #endregion VARIABLES

    #region GETTER & SETTER
    public static ChampionController GetChampionPlayer() => _championPlayer;
    public static void SetChampionPlayer(ChampionController champion)
    {
        _championPlayer = champion;

        // The field is assigned before the event fires, so handlers can already read
        // GetChampionPlayer.
        OnPlayerControllerSet?.Invoke(champion);
    }
    #endregion

    #region DEPENDENCY METHODS
    /// <summary>
    /// Static method that returns a boolean indicating if the Specific Training has a FogOfWar component or no
    /// the result is used by some ActorComponents to interact with GameObjects
    /// ex: Vision Component Visible rendered
    /// </summary>
    public static bool TrainingHasFogOfWar() => _fogOfWar != null && _fogOfWar.isActiveAndEnabled;

    #endregion DEPENDENCY METHODS

    #region UNITY FUNCTIONS

    protected override void Awake()
    {
        base.Awake();

        // Initialize all lists only onces
        //Create references
        allies = new List<Actor>();
        enemies = new List<Actor>();
        monsters = new List<Actor>();

        _fogOfWar = FindObjectOfType<TerrainMaskController>();
        
        // Get hudController reference
        _hudController =  FindObjectOfType<HUDController>();
        
        // Subscribing here in Awake, before Start creates the champion, means the first
        // SetChampionPlayer call already reaches ConfigureIfChampion.
        OnPlayerControllerSet += ConfigureIfChampion;
        
        if (swapButton != null)
        {
            swapButton.onClick.AddListener(SwapSpells);
        }
    }

    protected override void Start()
    {
        PlayTrainingMusic();

        // Lane and side must be loaded before the later steps that derived classes may base on
        // them.
        LoadTrainingProperties();

        InitializeBrainModules();

        InstantiateChampion();
        InitializeResultData();

        InitializeHUD();
        InitializeEnvironment();
        InitializeObstacles();

        InitializeWasdTracking();

        //Setting Mouse Cursor to DEFAULT
        CursorController.instance.DefineDefaultCursor(CursorSprite.Default);

        // The brain runner is notified only after every initialization step, and the state is set
        // last.
        _brainRunner.OnTrainingStart();
        cvv = TrainingState.Start;
    }

    protected override void LoadTrainingProperties()
    {
        TrainingConfigData configData = TrainingConfig.GetCurrentTrainingData();
        _lane = configData.GetLane();
        _side = configData.GetSide();
        
        // Lane and side are read before the base properties load.
        base.LoadTrainingProperties();
    }

    protected virtual void InstantiateChampion()
    {
        // If using Brain System, Brain handles instantiation
        if (UseBrainSystem) return;
        
        TrainingConfigData configData = TrainingConfig.GetCurrentTrainingData();
        
        ChampionFactory.CreatePlayer(transform);

        // The lines after CreatePlayer read _championPlayer, so it must be assigned by then.
        // SetChampionPlayer then raises OnPlayerControllerSet, which configures spell casting and
        // the swap button.
        _championPlayer.SpellCasterManager.SetSummonerSpells(configData.trainingTitle.summonerSpellsFlags);
        SetChampionPlayer(_championPlayer); //Execute EVENT
        
        // The restriction handler is added only on this non-brain path; otherwise the field stays
        // null and OnDestroy saves nothing.
        AddMovementRestrictionHandler();
    }

    /// <summary>
    /// Method added to an event to be called whenever a player controller is set
    /// it configures the spell casting when the actor is a champion
    /// </summary>
    private void ConfigureIfChampion(Actor actor)
    {
        // The as-cast yields null for actors that are not champions, so those are ignored.
        ChampionController championController = actor as ChampionController;
        if (championController != null)
        {
            ConfigureSpellCasting(championController);
        }
    }

    private void ConfigureSpellCasting(ChampionController playerController)
    {
        // The spell caster is kept so that OnDisable can unsubscribe from it.
        _spellCaster = playerController.SpellCasterManager;
        // The check runs once now, and the subscription repeats it after every swap, so the button
        // always reflects the current spells.
        CheckIfThereAreSummonerSpells();
        _spellCaster.OnSpellsSwapped += CheckIfThereAreSummonerSpells;
    }

    private void OnDisable()
    {
        if (_spellCaster != null)
        {
            _spellCaster.OnSpellsSwapped -= CheckIfThereAreSummonerSpells;
        }

        OnPlayerControllerSet -= ConfigureIfChampion;
    }

    public void SwapSpells()
    {
        // This makes the swap a no-op when there is no spell caster yet or it has no summoner
        // spells.
        if (!HasSummonerSpell())
        {
            return;
        }

        _spellCaster.SwapSummonerSpells();
    }

    private void CheckIfThereAreSummonerSpells()
    {
        if (HasSummonerSpell())
        {
            EnableSwapButton();
            return;
        }

        DisableSwapButton();
    }

    private bool HasSummonerSpell()
    {
        return _spellCaster != null && _spellCaster.HasSummonerSpells();
    }


    private void DisableSwapButton()
    {
        if (swapButton != null)
        {
            swapButton.gameObject.SetActive(false);
        }
    }

    private void EnableSwapButton()
    {
        if (swapButton != null)
        {
            swapButton.gameObject.SetActive(true);
        }
    }

    protected virtual void InitializeEnvironment()
    {
        // Enables navigation over the full map; derived trainings can override this to restrict
        // it.
        MicrogameEnvironmentSetter.Instance.SetNavMesh(MicrogameEnvironmentSetter.PlayableArea.FULL_MAP);
    }

    protected virtual void InitializeObstacles()
    {
    }

    private void AddMovementRestrictionHandler()
    {
        //Add Restriction Range Handler
        _movementRestrictionHandler = _championPlayer.gameObject.AddComponent<MovementRestrictionHandler>();
        _movementRestrictionHandler.SetRange(InputManager.GetMovementRestrictionRange());
        _movementRestrictionHandler.SetRecommendedValue(InputManager.GetIsMovementRestrictionRangeRecommended());
        _movementRestrictionHandler.enabled = InputManager.GetMovementRestrictionIsEnabled();
    }

    protected override void SetUpCamera()
    {
        // The map bounds set here match the -100 to 100 extent of the lane paths.
        CameraController.MainCamera.fieldOfView = 40;
        CameraController.MainCamera.transform.eulerAngles = new Vector3(56, 0, 0);

        CameraController.mapMinPosition = new Vector2(-100, -100);
        CameraController.mapMaxPosition = new Vector2(100, 100);

        //Enable CameraController to zoom in and out
        CameraController.canZoom = true;
    }

    public override void ResumeTraining()
    {
        base.ResumeTraining();
        EnableChampionInput();
    }

    public override void PauseTraining()
    {
        base.PauseTraining();
        // Input is disabled after the base pause, and ResumeTraining re-enables it after the base
        // resume.
        DisableChampionInput();
    }

    /// <summary>
    /// The null-conditional makes both calls no-ops before a champion exists or after OnDestroy has
    /// cleared it.
    /// </summary>
    protected void EnableChampionInput() => _championPlayer?.EnableInput();
    protected void DisableChampionInput() => _championPlayer?.DisableInput();

    protected override void OnDestroy()
    {
        base.OnDestroy();
        //Save settings of movement restriction
        if (_movementRestrictionHandler != null)
        {
            // Settings are saved before the static references below are cleared.
            InputManager.UpdateMovementRestrictionValuesAndSaveSettings(_movementRestrictionHandler);
        }
        
        _championPlayer = null;

        allies = null;
        enemies = null;
        monsters = null;

        _fogOfWar = null;
    }

    #endregion UNITY FUNCTIONS

    protected override void InitializeHUD()
    {
        
    }
    
    protected override void InitializeResultData()
    {
        // Result metadata is filled only in brain mode with a runner and a current result. A
        // missing config leaves the result untouched.
        if (UseBrainSystem && _brainRunner != null && _brainRunner.CurrentResult != null)
        {
            TrainingConfigData configData = TrainingConfig.GetCurrentTrainingData();
            
            if (configData != null)
            {
                _brainRunner.CurrentResult.trainingTitle = new TrainingTitle(configData.trainingTitle);
                _brainRunner.CurrentResult.level = configData.level;
                _brainRunner.CurrentResult.SaveChampionData(configData.championSO);
                _brainRunner.CurrentResult.trainingSource = configData.trainingSource;
            }
        }
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {

    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        
    }

    protected override void UpdateStartState()
    {
        // The start state moves straight to Training with no further setup.
        cvv = TrainingState.Training;
    }

    protected override void UpdateTrainingState()
    {

    }

    protected override void UpdateEndState()
    {
        // The state is set to None first, so the end step is not run again.
        cvv = TrainingState.None;
        EndTraining();
        
        // Use Brain Result if available
        if (_brainRunner.CurrentResult != null)
        {
            SetResults(_brainRunner.CurrentResult);
        }
        else
        {
            Debug.LogWarning(">>> MobaTrainingParent: No Brain Result found in UpdateEndState. Ensure a DradeRa is assigned.");
        }
    }

    public virtual void EndTraining()
    {
        // Each step is guarded so that ending works when the timer, champion or HUD is missing.
        if (_timer != null)
        {
            _timer.StopTimer();
        }

        DisableChampionInput();

        // End HUD Countdown
        if (_hudController != null)
        {
            _hudController.StopCountdown();
        }
    }

    public static void RemoveFogOfWar()
    {
        // This does nothing when the scene has no fog-of-war controller.
        if(_fogOfWar != null)
        {
            _fogOfWar.DeactivateMask();
            _fogOfWar.SetGameObjectActive(false);
        }
    }
}
