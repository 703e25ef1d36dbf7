/*
 * Sets up a free test scene instead of a scored training: the player champion gets stat and
 * cooldown overrides from the level asset, an AI enemy champion runs a behavior tree shown on a
 * panel, and dummies, ally AI champions, roaming targets and endless Mid-lane minion waves are
 * spawned. Awake and Start fetch the spawners that SetTrainingProperties configures. The start
 * state spawns actors once, the training update is empty, and the end state only stops the waves.
 * No result data is produced.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class MicrogameTestingManager : MobaTrainingParent
{
    [SerializeField] private GameObject _dummyPrefab;
    [SerializeField] private ActorScriptableObject _defaultMinionActor;
    [SerializeField] private Transform _enemyDummySpawnPositions;
    [SerializeField] private Transform _allyDummySpawnPositions;
    [SerializeField] private Transform _enemyAISpawnPoint;
    [SerializeField] private Transform _enemyAILainingSpawn;
    [SerializeField] private Transform _playerSpawnPos;
    [SerializeField] private ExternalBehaviorTree _bt;
    [SerializeField] BTPanelComplexTrader panel;
    [SerializeField] LaneZone zone;
    MicrogameTestingSO levelSO;
    private WaveController _waveController;
    private AimMicrogameSpawner _microgameSpawner;
    
    protected override void Awake()
    {
        base.Awake();

        // The player may target minions, champions, towers and dummies; the flags are combined
        // with a bitwise OR.
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Minion | ActorType.Champion | ActorType.Tower | ActorType.Dummy);

        // The roaming spawner is found in Awake; SetTrainingProperties later sets its properties.
        _microgameSpawner = FindObjectOfType<AimMicrogameSpawner>();
    }

    protected override void Start()
    {
        // The wave controller is looked up before base.Start runs; SetTrainingProperties calls its
        // SetProperties.
        _waveController = FindObjectOfType<WaveController>();
        
        base.Start();

        // A negative value in the level asset keeps the champion's default; each stat is
        // overridden only when it is zero or more.
        if (levelSO.playerStats.health >= 0)
        {
          _championPlayer.SetHealth( levelSO.playerStats.health);
        }

        if (levelSO.playerStats.attackSpeed >= 0)
        {
            _championPlayer.SetBaseAttackSpeed(levelSO.playerStats.attackSpeed);
        }

        if (levelSO.playerStats.speed >= 0)
        {
            // Speed and damage are truncated to int, so 3.9 becomes 3.
            _championPlayer.SetBaseMovementSpeed((int)levelSO.playerStats.speed);
        }

        if (levelSO.playerStats.attackDamage >= 0)
        {
            _championPlayer.SetBaseAttackDamage((int)levelSO.playerStats.attackDamage);
        }

        if (levelSO.VisionRange >= 0)
        {
            _championPlayer.SetBaseVisionRange(levelSO.VisionRange);
        }

        // The champion is placed at the spawn point with zero rotation.
        _championPlayer.RePosition(_playerSpawnPos.position, Vector3.zero);
        
        _championPlayer.gameObject.AddComponent<RestoreHealthModifier>();

        CreateAIEnemy();
    }

    void CreateAIEnemy()
    {
      // The AI enemy is created with this object as its parent, placed at the laning spawn and
      // kept alive by health restore.
      ChampionController ai = ChampionFactory.CreateEnemy(ChampionManager.GetAiChampion("Ahri"), transform);
      ai.RePosition(_enemyAILainingSpawn.position, Vector3.zero);
      ai.gameObject.AddComponent<RestoreHealthModifier>();

      BehaviorTree tree;
      // The assembled behavior tree is returned through tree so the panel can show it.
      BTAssembler.AddBehavior(new ComplexTraderBTDefinition(), ai, out tree);
      panel.SetBehaviorTree(tree);
    }


    protected override void InitializeResultData()
    {
    }

    protected override void LoadTrainingProperties()
    {
        base.LoadTrainingProperties();
    }

    protected override void InitializeHUD()
    {
        _hudController.SetTimer(_timer);
        _hudController.SetChampionPlayer();
    }

    protected override void InstantiateChampion()
    {
        base.InstantiateChampion();

        // Each cooldown is overridden only when its level value is zero or more and the ability
        // exists; without a SpellCasterManager nothing is changed.
        if (_championPlayer.TryGetComponent<SpellCasterManager>(out var spellCasterManager))
        {
            if (levelSO.CooldownQ >= 0 && spellCasterManager.GetAbility(AbilityType.AbilityQ) != null)
            {
                spellCasterManager.GetAbility(AbilityType.AbilityQ).CasteableData.coolDown = levelSO.CooldownQ;
            }
            if (levelSO.CooldownW >= 0 && spellCasterManager.GetAbility(AbilityType.AbilityW) != null)
            {
                spellCasterManager.GetAbility(AbilityType.AbilityW).CasteableData.coolDown = levelSO.CooldownW;
            }
            if (levelSO.CooldownE >= 0 && spellCasterManager.GetAbility(AbilityType.AbilityE) != null)
            {
                spellCasterManager.GetAbility(AbilityType.AbilityE).CasteableData.coolDown = levelSO.CooldownE;
            }
            if (levelSO.CooldownR >= 0 && spellCasterManager.GetAbility(AbilityType.AbilityR) != null)
            {
                spellCasterManager.GetAbility(AbilityType.AbilityR).CasteableData.coolDown = levelSO.CooldownR;
            }
            if (levelSO.CooldownFlash >= 0)
            {
                spellCasterManager.GetSummonerSpell(SpellType.Flash).CasteableData.coolDown = levelSO.CooldownFlash;
            }
        }

        // The lane zone follows the player champion.
        zone.SetTarget(_championPlayer.transform);
    }

    protected override void SetTrainingProperties(TrainingParentSO trainingParentSo)
    {
        levelSO =  trainingParentSo as MicrogameTestingSO;
        // The chronometer is added here because InitializeHUD and UpdateStartState both use
        // _timer.
        _timer = gameObject.AddComponent<ChronometerTimer>();

        // Only the camera's pitch comes from the level; yaw and roll are set to zero.
        CameraController.MainCamera.transform.eulerAngles = new Vector3(levelSO.CameraAngle, 0f, 0f);

        _microgameSpawner.SetProperties(levelSO.RoamTargetsDefinition.minionsPerSecond,
        levelSO.RoamTargetsDefinition.dummySpeedRange, levelSO.RoamTargetsDefinition.minionsLifeSpan,
        PointSearchType.PHYSICS, levelSO.RoamTargetsDefinition.spawnRadiusRestrictionPercentage);

        // Wave settings are fixed values, not taken from the level asset.
        MinionWaveDefinition waveDef = new MinionWaveDefinition()
        {
            minionHealth = 100,
            wavesFrequency = 25,
            friendsLimit = 100,
            enemyVisualTimeTotal = 180,
            enemyVisualTimeOn = 180
        };
        // No tower is passed, so the waves run without one on the Mid lane.
        _waveController.SetProperties(waveDef, true, Lane.Mid, false, null);
    }

    protected override void SetSurvivalProperties(TrainingParentSO trainingParentSo)
    {
        // The survival path only creates the timer.
        _timer = gameObject.AddComponent<ChronometerTimer>();
    }

    protected override void UpdateStartState()
    {
        _timer.StartTimer( int.MaxValue);
        cvv = TrainingState.Training;

        // Each child of the enemy spawn transform gets one dummy, turned to face this object's
        // position.
        for (int i = 0; i < _enemyDummySpawnPositions.childCount; i++)
        {
            Actor dummy = Instantiate(_dummyPrefab, _enemyDummySpawnPositions.GetChild(i).position, Quaternion.identity).GetComponent<Actor>();
            dummy.transform.LookAt(transform.position);
            dummy.SetActor(_defaultMinionActor.GetActorSO());
            dummy.InitActor("Dummy", true);
        }

        // Each child of the ally spawn transform gets one AI ally champion.
        for (int i = 0; i < _allyDummySpawnPositions.childCount; i++)
        {
            ChampionFactory.CreateAlly(ChampionManager.GetAiChampion("Ezreal"), _allyDummySpawnPositions.GetChild(i));
        }

        _waveController.StartWaves(int.MaxValue);

    }

    /// <summary>
    /// Nothing is checked here, so the training state is never ended from this class.
    /// </summary>
    protected override void UpdateTrainingState()
    {
    }

    protected override void UpdateEndState()
    {
        _waveController.Stop();
    }
}
