/*
 * Runs the dodge-cooldown training. It configures enemy spawners, ability slots and the player
 * from a timed or survival definition and starts them together. Abilities, enemies and the player
 * report back through AddSuccess and AddFailure, which update the counters, the combo and the HUD
 * in a DodgeCooldownData record. The training state also tracks the current stretch without a
 * failure and keeps its maximum. At the end every spawner, ability and the player are stopped,
 * tagged enemies are destroyed and the record goes to SetResults.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DodgeCooldownManager : WarmupTrainingParent, ITargetSolver
{
    #region Serialized
    [Header("General")]
    [SerializeField] private PlayerSphereWarmupMovement _playerMovement;
    [SerializeField] private DodgeCooldownPlayer _dodgeCooldownPlayer;
    /// <summary>
    /// Slot i of _abilities is bound to _keyMap[i] and cooldown i, so at most four slots are
    /// supported.
    /// </summary>
    [SerializeField] private DodgeCooldownAbilityController[] _abilities;
    /// <summary>
    /// Spawners, prefabs and enemy definitions are matched by index in classic, sinoidal, invis,
    /// random order.
    /// </summary>
    [SerializeField] private DodgeCooldownSpawner[] _spawners;
    [SerializeField] private GameObject[] _enemiesPrefab;
    #endregion

    #region Utility/operative variables
    /// <summary>
    /// _currentDodgeTime is the time since the last failure of any kind; AddFailure resets it.
    /// </summary>
    private float _timeCounter, _maxDistance, _currentDodgeTime;
    private FloatLogaritmic _maxReactionTime;
    /// <summary>
    /// Counts consecutive ability-key successes; only a key miss resets it.
    /// </summary>
    private int _comboAbilities = 0;
    #endregion

    #region Data Serialization
    DodgeCooldownData _resultDodgeCooldownData = new DodgeCooldownData();
    #endregion

    private KeyAction[] _keyMap;

    protected override void Awake()
    {
        base.Awake();
        // Built in Awake so the key map exists before SetupAbilities reads it.
        _keyMap = GetKeyMap();
    }

    protected override void Start()
    {
        // _maxDistance must be set before SetupSpawnersAndEnemies writes it into the enemy
        // prefabs.
        SetupUtils();
        base.Start();
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        // The as-cast yields null for any other SO type, and the next line would then throw.
        DodgeCooldownWarmUpSO dodgeCooldownWarmUpSO = trainingParentSo as DodgeCooldownWarmUpSO;
        _trainingDuration = dodgeCooldownWarmUpSO.trainingDefinition.trainingDuration;
        _timer = gameObject.AddComponent<CountdownTimer>();
        TrainingEndHandler = new TimerTrainingEndHandler(_timer, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));
        
        // The field keeps this instance, while SetupAbilities gets its own FloatLogaritmic built
        // from the same value.
        _maxReactionTime = new FloatLogaritmic(dodgeCooldownWarmUpSO.abilitiesDefinition.maxReactionTime);

        SetupSpawnersAndEnemies(
            dodgeCooldownWarmUpSO.ClassicEnemy,
            dodgeCooldownWarmUpSO.SinoidalEnemy,
            dodgeCooldownWarmUpSO.InvisEnemy,
            dodgeCooldownWarmUpSO.RandomEnemy
        );
        SetupPlayer(dodgeCooldownWarmUpSO.playerDefinition);
        // The four cooldowns map to ability slots 0 to 3 in order.
        SetupAbilities(
            new FloatLogaritmic[]
            {
                new FloatLogaritmic(dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown[0]),
                new FloatLogaritmic(dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown[1]),
                new FloatLogaritmic(dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown[2]),
                new FloatLogaritmic(dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown[3])
            },
            new FloatLogaritmic(dodgeCooldownWarmUpSO.abilitiesDefinition.maxReactionTime)
        );
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        DodgeCooldownWarmUpSurvivalSO dodgeCooldownWarmUpSO = trainingParentSo as DodgeCooldownWarmUpSurvivalSO;
        // Survival has no set length: the duration is int.MaxValue, the timer is a
        // ChronometerTimer, and the lives handler decides the end.
        _trainingDuration = int.MaxValue;
        _timer = gameObject.AddComponent<ChronometerTimer>();
        TrainingEndHandler = new LivesTrainingEndHandler(dodgeCooldownWarmUpSO.trainingDefinition.lives, this);
        MistakeHandler = new MistakeHandler(this);
        MistakeHandler.AddResponse(new RedScreenEdgeFeedbackResponse(0.04f));
        // The cast holds because TrainingEndHandler was just set to a LivesTrainingEndHandler.
        MistakeHandler.AddResponse(new LifeHudTextResponse(_hudController, (LivesTrainingEndHandler)TrainingEndHandler));
        // The survival definition's values are passed as they are, without the new FloatLogaritmic
        // wrapping the timed path uses.
        _maxReactionTime = dodgeCooldownWarmUpSO.abilitiesDefinition.maxReactionTime;

        SetupSpawnersAndEnemies(
            dodgeCooldownWarmUpSO.ClassicEnemy,
            dodgeCooldownWarmUpSO.SinoidalEnemy,
            dodgeCooldownWarmUpSO.InvisEnemy,
            dodgeCooldownWarmUpSO.RandomEnemy
        );
        SetupPlayer(dodgeCooldownWarmUpSO.playerDefinition);
        SetupAbilities(
            new FloatLogaritmic[]
            {
                dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown0,
                dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown1,
                dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown2,
                dodgeCooldownWarmUpSO.abilitiesDefinition.abilityCooldown3
            },
            dodgeCooldownWarmUpSO.abilitiesDefinition.maxReactionTime
        );
    }

    protected override void InitializeHUD()
    {
        _hudController.SetParameters(ScoreType.Hit | ScoreType.Error | ScoreType.Combo | ScoreType.MS);
        _hudController.UpdateParameter(ScoreType.Hit, "0");
        _hudController.UpdateParameter(ScoreType.Error, "0");
        _hudController.UpdateParameter(ScoreType.Combo, "x" + _comboAbilities);
        _hudController.UpdateParameter(ScoreType.MS, (int)_resultDodgeCooldownData.resultsDodge.maximumDodgeTime + "s");
        _hudController.SetTimer(_timer);
    }

    protected override void InitializeResultData()
    {
        TrainingConfigData currentTraining = TrainingConfig.GetCurrentTrainingData();
        _resultDodgeCooldownData.trainingTitle = new TrainingTitle(currentTraining.trainingTitle);
        _resultDodgeCooldownData.level = currentTraining.level;
        // Counters are zeroed after the title and level are copied from the current training
        // config.
        _resultDodgeCooldownData.InitializeValues();
    }
    protected override void UpdateStartState()
    {
        ProgressionTimer.StartProgression();
        cvv = TrainingState.Training;
        OnTrainingStart?.Invoke();
        // StartSerie starts the timer, spawners, abilities and player in one step.
        StartSerie();
    }

    protected override void UpdateTrainingState()
    {
        // The end is checked before the streak grows, so the final frame is not added to it.
        if (TrainingEndHandler.CheckFinalTraining())
        {
            cvv = TrainingState.End;
            return;
        }

        // Streak time grows every frame until AddFailure sets it back to 0; the results keep the
        // largest value reached.
        _currentDodgeTime += Time.deltaTime;
        if (_resultDodgeCooldownData.resultsDodge.maximumDodgeTime <= _currentDodgeTime)
        {
            _resultDodgeCooldownData.resultsDodge.maximumDodgeTime = _currentDodgeTime;
        }

        // The F format gives a fixed-point value, e.g. 12.3456 shows as "12.35s".
        _hudController.UpdateParameter(ScoreType.MS, string.Format("{0:F}s", _currentDodgeTime));
    }

    protected override void UpdateEndState()
    {
        cvv = TrainingState.None;
        this.enabled = false;
        // If the player was never hit, the longest dodge is the whole run: the configured duration
        // in timed mode, the elapsed timer seconds in survival. Only abilitiesReceived is checked,
        // so key misses do not affect this.
        if (_resultDodgeCooldownData.resultsDodge.abilitiesReceived == 0)
        {
            if (!EasingUtil.IsSurvival(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey))
            {
                _resultDodgeCooldownData.resultsDodge.maximumDodgeTime = _trainingDuration;
            } else
            {
                _resultDodgeCooldownData.resultsDodge.maximumDodgeTime = _timer.Seconds;
            }
        }
        SetResults(_resultDodgeCooldownData);
        _timer.StopTimer();

        for (int space = 0, limit = _spawners.Length; space < limit; space++)
        {
            _spawners[space].Stop();
        }

        // Enemies are found by the "Enemies" tag, the same tag DodgeCooldownPlayer checks on
        // collision.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemies"))
        {
            Destroy(enemy);
        }

        for (int ability = 0, limit = _abilities.Length; ability < limit; ability++)
        {
            _abilities[ability].Stop();
        }

        _dodgeCooldownPlayer.enabled = false;
    }

    private void SetupUtils()
    {
        // Distance from the world origin to the top-right screen corner in world space; enemies
        // start on a circle of this radius plus their size.
        _maxDistance = CameraController.MainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).magnitude;
    }

    private void SetupPlayer(WarmUpPlayerDefinition playerDefinition)
    {
        // The player stays disabled until StartSerie enables it.
        _dodgeCooldownPlayer.enabled = false;
        _dodgeCooldownPlayer.SetParameters(playerDefinition.sizePlayer, this);
        _playerMovement.Initialize(new FloatLogaritmic(playerDefinition.speedPlayer));
    }

    private void SetupSpawnersAndEnemies(
        WarmupClassicEnemyDefinition classicEnemy,
        WarmupSinoidalEnemyDefinition sinoidalEnemy,
        WarmupInvisEnemyDefinition invisEnemy,
        WarmupRandomEnemyDefinition randomEnemy
    )
    {
        // The order must match the _spawners and _enemiesPrefab indices, and the loop assumes no
        // more than four spawners.
        WarmupEnemyDefinition[] enemyDefinitions = new WarmupEnemyDefinition[]
        {
            classicEnemy, sinoidalEnemy, invisEnemy, randomEnemy
        };

        for (int enemyIndex = 0; enemyIndex < _spawners.Length; enemyIndex++)
        {
            // Parameters go onto the prefab's component, so every instance the spawner creates
            // from it starts with this size and exit radius.
            _enemiesPrefab[enemyIndex].GetComponent<DodgeCooldownBasicEnemy>().SetParameters(enemyDefinitions[enemyIndex], _maxDistance);
            _spawners[enemyIndex].SetParameters(this, _dodgeCooldownPlayer.transform, _enemiesPrefab[enemyIndex], enemyDefinitions[enemyIndex]);
        }
    }
    private void SetupSpawnersAndEnemies(
        WarmupClassicEnemyProgressionDefinition classicEnemy,
        WarmupSinoidalEnemyProgressionDefinition sinoidalEnemy,
        WarmupInvisEnemyProgressionDefinition invisEnemy,
        WarmupRandomEnemyProgressionDefinition randomEnemy
    )
    {
        // Fixed indices 0 to 3 use concrete types; if a prefab lacks that type GetComponent
        // returns null and the call throws.
        _enemiesPrefab[0].GetComponent<DodgeCooldownClassicEnemy>().SetParameters(classicEnemy, _maxDistance);
        // This overload gives the spawner explicit amount, rate and speed values instead of the
        // whole definition.
        _spawners[0].SetParameters(this, _dodgeCooldownPlayer.transform, _enemiesPrefab[0], classicEnemy.enemyAmountPerSpawn, classicEnemy.classicSpawnsPerSecond, classicEnemy.classicSpeed);

        _enemiesPrefab[1].GetComponent<DodgeCooldownSinoidalEnemy>().SetParameters(sinoidalEnemy, _maxDistance);
        _spawners[1].SetParameters(this, _dodgeCooldownPlayer.transform, _enemiesPrefab[1], sinoidalEnemy.enemyAmountPerSpawn, sinoidalEnemy.sinoidalSpawnsPerSecond, sinoidalEnemy.sinoidalSpeed);

        _enemiesPrefab[2].GetComponent<DodgeCooldownInvisEnemy>().SetParameters(invisEnemy, _maxDistance);
        _spawners[2].SetParameters(this, _dodgeCooldownPlayer.transform, _enemiesPrefab[2], invisEnemy.enemyAmountPerSpawn, invisEnemy.invisSpawnsPerSecond, invisEnemy.invisSpeed);

        _enemiesPrefab[3].GetComponent<DodgeCooldownRandomEnemy>().SetParameters(randomEnemy, _maxDistance);
        _spawners[3].SetParameters(this, _dodgeCooldownPlayer.transform, _enemiesPrefab[3], randomEnemy.enemyAmountPerSpawn, randomEnemy.randomSpawnsPerSecond, randomEnemy.randomSpeed);
    }

    private void SetupAbilities(FloatLogaritmic[] abilitiesCooldown, FloatLogaritmic reactionTime)
    {
        // The loop runs over _abilities, so abilitiesCooldown and _keyMap need at least that many
        // entries.
        var limit = _abilities.Length;

        for (int space = 0; space < limit; space++)
        {
            _abilities[space].SetParameters(abilitiesCooldown[space], reactionTime, _keyMap[space], this);
        }
    }

    private void StartSerie()
    {
        // In survival _trainingDuration is int.MaxValue.
        _timer.StartTimer(_trainingDuration);
        for (int space = 0, limit = _spawners.Length; space < limit; space++)
        {
            _spawners[space].Play();
        }

        var abilities = _abilities.Length;
        for (int space = 0; space < abilities; space++)
        {
            _abilities[space].Play();
        }
        _dodgeCooldownPlayer.enabled = true;
    }

    /// <summary>
    /// Waits about half a second of frame time, then closes the open popup and calls StartSerie
    /// again.
    /// </summary>
    private IEnumerator OnPressKeyCoroutine()
    {
        float time = 0;
        while(time <= 0.5f)
        {
            time += Time.deltaTime;
            yield return null;
        }
        PopupsManager.instance.Close();
        StartSerie();
    }

    private KeyAction[] GetKeyMap()
    {
        // Slot i gets evtCastSpell(i+1).
        List<KeyAction> keys = new List<KeyAction>
        {
            KeyAction.evtCastSpell1,
            KeyAction.evtCastSpell2,
            KeyAction.evtCastSpell3,
            KeyAction.evtCastSpell4
        };
        return keys.ToArray();
    }

    private void UpdateUIInfo()
    {
        // The error count shown combines collisions and key misses.
        _hudController.UpdateParameter(ScoreType.Error, (_resultDodgeCooldownData.resultsDodge.abilitiesReceived + _resultDodgeCooldownData.resultsAim.abilityMisses).ToString());
        _hudController.UpdateParameter(ScoreType.Hit, _resultDodgeCooldownData.resultsAim.abilityHits.ToString());
        _hudController.UpdateParameter(ScoreType.Combo, "x" + _comboAbilities);
    }

    /// <summary>
    /// Key successes raise hits and the combo, with maxCombo keeping the peak; Ability successes
    /// are enemies that left the play area. The HUD refreshes after either.
    /// </summary>
    public void AddSuccess(ETargetTypes targetType)
    {
        switch (targetType)
        {
            case ETargetTypes.Key:
                _resultDodgeCooldownData.resultsAim.abilityHits++;
                _comboAbilities++;
                if(_resultDodgeCooldownData.resultsGeneral.maxCombo < _comboAbilities) _resultDodgeCooldownData.resultsGeneral.maxCombo = _comboAbilities;
                break;
            case ETargetTypes.Ability:
                _resultDodgeCooldownData.resultsDodge.abilitiesDodged++;
                break;
            default:
                break;
        }
        UpdateUIInfo();
    }

    /// <summary>
    /// Key failures reset the combo and count a miss; Ability failures are collisions. Any failure
    /// also ends the current dodge streak and raises the mistake event.
    /// </summary>
    public void AddFailure(ETargetTypes targetType, EFailureType failureType)
    {
        switch (targetType)
        {
            case ETargetTypes.Key:
                _comboAbilities = 0;
                _resultDodgeCooldownData.resultsAim.abilityMisses++;
                break;
            case ETargetTypes.Ability:
                _resultDodgeCooldownData.resultsDodge.abilitiesReceived++;
                break;
            default:
                break;
        }
        _currentDodgeTime = 0;
        UpdateUIInfo();
        TriggerMistakeEvent();
    }
    /// <summary>
    /// No targets are kept in a list here, so there is nothing to remove.
    /// </summary>
    public void RemoveTargetFromList(BaseTarget target) { }
}
