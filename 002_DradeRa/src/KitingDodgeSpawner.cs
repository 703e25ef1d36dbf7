/*
 * Spawns and tracks each wave of enemies for the kiting drill: melee champions that chase the
 * player, and ranged casters that stay untargetable and immune. SetParameters or
 * SetParametersSurvival must run first to choose the stat source and fill the melee key list. The
 * manager then calls StartUp, GenerateNewWave and PlayWave in that order. Deaths and finished
 * death animations are counted per wave. The public delegates report back to the manager, and the
 * animation one fires only once, when every melee enemy has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KitingDodgeSpawner : MonoBehaviour
{
    /// <summary>
    /// Callbacks into the manager. OnActorMissedAbility must be assigned before any wave spawns,
    /// because its Invoke is captured at spawn time.
    /// </summary>
    public Delegates.VoidVoidDelegate OnActorTookDamage;
    public Delegates.VoidVoidDelegate OnActorDead;
    public Delegates.VoidVoidDelegate OnActorDeadAnimationEnd;
    public Delegates.VoidVoidDelegate OnActorMissedAbility;

    /// <summary>
    /// Wave counter, advanced once per GenerateNewWave. Its maximum is reset by whichever
    /// SetParameters call runs.
    /// </summary>
    public CounterController Counter { get; private set; } = new CounterController(int.MaxValue);
    
    /// <summary>
    /// Spawn slots. Melee enemies take the first slots and ranged enemies take the ones after them.
    /// </summary>
    [SerializeField]
    private Transform[] _enemyPositions;
    
    private int _waveLength;
    
    /// <summary>
    /// Starts at -1 so that the first GenerateNewWave gives 0, and wave one uses the base enemy
    /// stats in standard mode.
    /// </summary>
    private int currentWave = -1;
    
    private int _rangedEnemyLength;
    
    private List<ChampionController> _enemies = new List<ChampionController>();
    
    private List<ChasingCasterAI> _rangedEnemies = new List<ChasingCasterAI>();
    
    private ChampionStatsDefinition _enemyStats;
    
    private ChampionStatsDefinition _enemyStatsIncrement;

    private IntLogaritmic meleeHealthLogaritmic;
    
    private IntLogaritmic meleeSpeedLogaritmic;
    
    private IntLogaritmic meleeAttackDamageLogaritmic;
    
    private FloatLogaritmic meleeAttackSpeedLogaritmic;
    
    private RangedCasterDefinition _rangedCasterStandardDefinition;

    private RangedCasterProgressionDefinition _rangedCasterSurvivalDefinition;
    
    /// <summary>
    /// Melee deaths and finished death animations in the current wave. They are compared with
    /// _enemies.Count, and GenerateNewWave resets them.
    /// </summary>
    private int _deadsOnWave;
    
    private int _deadsAnimationOnWave;
    
    /// <summary>
    /// Key names of every melee AI champion. The melee enemy type is picked from this list.
    /// </summary>
    private string[] _keyNameChampions;
    
    private bool _survival;

    public void SetParameters(int maxWave, int rangedEnemiesLength, KitingDodgeSO kitingDodgeDefinition)
    {
        _survival = false;
        currentWave = -1;
        _waveLength = maxWave;
        _rangedEnemyLength = rangedEnemiesLength;
        Counter.Reset(maxWave);
        _enemyStats = kitingDodgeDefinition.playerAndEnemyStatsDefinition.enemyStats;
        _enemyStatsIncrement = kitingDodgeDefinition.playerAndEnemyStatsDefinition.enemyStatsIncrement;
        _rangedCasterStandardDefinition = kitingDodgeDefinition.rangedCasterDefinition;
        _enemies = new List<ChampionController>();
        _rangedEnemies = new List<ChasingCasterAI>();
        List<ChampionSO> allAiChampions = ChampionManager.GetAiChampionList();
        // Keeps only the melee AI champions' key names.
        _keyNameChampions = allAiChampions.Where(x => x.isMelee).Select(x => x.keyName).ToArray();
    }

    public void SetParametersSurvival(int maxWave, int rangedEnemiesLength, KitingDodgeSurvivalSO kitingDodgeDefinition)
    {
        _survival = true;
        _waveLength = maxWave;
        _rangedEnemyLength = rangedEnemiesLength;
        Counter.Reset(maxWave);

        meleeHealthLogaritmic = kitingDodgeDefinition.meleeHealth;
        meleeSpeedLogaritmic = kitingDodgeDefinition.meleeSpeed;
        meleeAttackDamageLogaritmic = kitingDodgeDefinition.meleeAttackDamage;
        meleeAttackSpeedLogaritmic = kitingDodgeDefinition.meleeAttackSpeed;

        _rangedCasterSurvivalDefinition = kitingDodgeDefinition.rangedCasterDefinition;
        _enemies = new List<ChampionController>();
        _rangedEnemies = new List<ChasingCasterAI>();
        List<ChampionSO> allAiChampions = ChampionManager.GetAiChampionList();
        _keyNameChampions = allAiChampions.Where(x => x.isMelee).Select(x => x.keyName).ToArray();
    }

    public Transform GetFirstEnemyTransform()
    {
        return _enemyPositions[0];
    }

    public void StartUp()
    {
        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;
        // Clears any actors left over from an earlier serie before the first wave.
        DestroyWaveActors();
    }

    public void GenerateNewWave()
    {
        currentWave++;
        Counter.AddCounter();
        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;
        // Removes the previous wave's actors, including the ranged casters, before spawning the
        // new ones.
        DestroyWaveActors();
        SpawnMeleeEnemies();
        SpawnRangedEnemies();
        RepositionEnemies();
    }

    private void SpawnRangedEnemies()
    {
        for (int i = 0; i < _rangedEnemyLength; i++)
        {
            // Each ranged enemy is created from a fixed AI champion key and driven by an added
            // ChasingCasterAI.
            ChampionController rangedEnemy = ChampionFactory.CreateEnemy(ChampionManager.GetAiChampion("Nidalee"), transform);
            ChasingCasterAI chasingCasterAI = rangedEnemy.gameObject.AddComponent<ChasingCasterAI>();
            chasingCasterAI.GetComponent<SpellCasterManager>().AddCallbackOnMiss(OnActorMissedAbility.Invoke);
            // Ranged casters are untargetable and immune. Only melee deaths count toward clearing
            // a wave.
            rangedEnemy.ActorInGameStatus.TargetableStatus.SetUntargetable();

            if (_survival)
            {
                chasingCasterAI.Initialize(_rangedCasterSurvivalDefinition, rangedEnemy.ChampionDataSo.AimAbilities, null, null);
                chasingCasterAI.SetRangeTimeToCast(_rangedCasterSurvivalDefinition.minTimeToCast, _rangedCasterSurvivalDefinition.maxTimeToCast);
                rangedEnemy.SetBaseMovementSpeed(_rangedCasterSurvivalDefinition.rangedSpeed.GetValue());
            }
            else
            {
                chasingCasterAI.Initialize(_rangedCasterStandardDefinition, rangedEnemy.ChampionDataSo.AimAbilities, null, null);
                // In standard mode the cast timing uses the incremental definition and the wave
                // index. Survival uses the logarithmic min and max times instead.
                chasingCasterAI.SetRangeTimesToCast(_rangedCasterStandardDefinition.timeToCastIncremental, currentWave);
                rangedEnemy.SetBaseMovementSpeed(_rangedCasterStandardDefinition.enemyMovementSpeed);
            }
            
            rangedEnemy.SetImmune(true);
            // The AI stays off until PlayWave, so casters do not act during the countdown.
            chasingCasterAI.enabled = false;
            _rangedEnemies.Add(chasingCasterAI);
        }
    }

    /// <summary>
    /// Spawns one melee enemy per call, because the selection locals start fresh each time. With
    /// exactly one melee key it takes index 0; otherwise the index is drawn at random.
    /// </summary>
    private void SpawnMeleeEnemies()
    {
        int max = _keyNameChampions.Length;
        List<int> indexList = new List<int>();
        int index = -1;
        int spawned = 0;

        if (spawned == max)
        {
            indexList.Clear();
            indexList.Add(index);
            spawned = 1;
        }

        if (spawned == max - 1)
        {
            index = 0;
            while (index < max)
            {
                if(!indexList.Contains(index))
                {
                    break;
                }

                index++;
            }
        }
        else
        {
            do
            {
                index = UnityEngine.Random.Range(0, max);
            }
            while (indexList.Contains(index));          
        }

        indexList.Add(index);
        spawned++;

        ChampionController enemy = ChampionFactory.CreateEnemy(ChampionManager.GetChampion(_keyNameChampions[index]), transform);

        if (_survival)
        {
            enemy.SetBaseAttackDamage(meleeAttackDamageLogaritmic.GetValue());
            enemy.SetBaseMovementSpeed(meleeSpeedLogaritmic.GetValue());
            enemy.SetMaxHealth(meleeHealthLogaritmic.GetValue());
            enemy.SetBaseAttackSpeed(meleeAttackSpeedLogaritmic.GetValue());
        }
        else
        {
            // Standard stats are the base plus the increment times currentWave. For example,
            // attack damage 60 with an increment of 5 in the third wave (currentWave 2) gives 70.
            enemy.SetBaseAttackDamage(_enemyStats.attackDamage + (_enemyStatsIncrement.attackDamage * currentWave));
            enemy.SetBaseMovementSpeed(_enemyStats.speed + (_enemyStatsIncrement.speed * currentWave));
            enemy.SetMaxHealth(_enemyStats.health + (_enemyStatsIncrement.health * currentWave));
            enemy.SetBaseAttackSpeed(_enemyStats.attackSpeed + (_enemyStatsIncrement.attackSpeed * currentWave));
        }
        // These handlers feed the per-wave death and animation counts. ActorDead,
        // ActorFinishedDeadAnimation and StopWave detach them.
        enemy.OnActorTookDamage += ActorTookDamage;
        enemy.OnActorDead += ActorDead;
        enemy.OnActorFinishedDeadAnimation += ActorFinishedDeadAnimation;
        _enemies.Add(enemy);
    }

    public void PlayWave()
    {
        foreach (var enemy in _enemies)
        {
            // Melee enemies attack the player champion, and the ranged AIs are switched on.
            enemy.ToAttack(MobaTrainingParent.GetChampionPlayer());
        }

        foreach (var rangedEnemy in _rangedEnemies)
        {
            rangedEnemy.enabled = true;
        }
    }

    public bool AllEnemiesDead()
    {
        // True once as many deaths have been counted as there are melee enemies in this wave.
        return _deadsOnWave == _enemies.Count;
    }

    /// <summary>
    /// Used when the player dies. If not every melee enemy is dead, it detaches all melee handlers,
    /// so later kills or animations do not end the wave again. It then idles living melee enemies
    /// and idles and disables ranged casters.
    /// </summary>
    public void StopWave()
    {
        for (int i = 0; i < _enemies.Count; i++)
        {
            ChampionController enemy = _enemies[i];
            if (_deadsOnWave < _enemies.Count)
            {
                enemy.OnActorTookDamage -= ActorTookDamage;
                enemy.OnActorDead -= ActorDead;
            }
            if (_deadsOnWave < _enemies.Count)
            {
                enemy.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            }
            if (enemy.GetState() != ActorStates.Dead)
            {
                enemy.ToIdle();
            }
        }
        foreach(var rangedEnemy in _rangedEnemies)
        {
            rangedEnemy.ChangeState("Idle", 0f);
            rangedEnemy.enabled = false;

        }
    }

    public void StopRangedEnemies()
    {
        foreach (var rangedEnemy in _rangedEnemies)
        {
            rangedEnemy.ChangeState("Idle", 0f);
            rangedEnemy.enabled = false;
        }
    }

    public void DestroyWaveActors()
    {
        // Also clears the shared enemies list on MobaTrainingParent before destroying this wave's
        // objects.
        MobaTrainingParent.enemies.Clear();

        foreach (var enemy in _enemies)
        {
            Destroy(enemy.gameObject);
        }
        _enemies.Clear();

        foreach (var enemy in _rangedEnemies)
        {
            Destroy(enemy.gameObject);
        }
        _rangedEnemies.Clear();
    }

    /// <summary>
    /// Places melee enemies in the first slots and ranged enemies right after them. For example, 1
    /// melee and 2 ranged use slots 0, 1 and 2. The slot array must be at least that long.
    /// </summary>
    private void RepositionEnemies()
    {
        int meleeEnemiesCount = _enemies.Count;
        Transform position;
        int enemiesCounter = 0;
        for (int i = 0; i < meleeEnemiesCount; i++)
        {
            position = _enemyPositions[i];
            _enemies[i].RePosition(position.position, position.eulerAngles);
            enemiesCounter++;
        }
        foreach (var rangedEnemy in _rangedEnemies)
        {
            position = _enemyPositions[enemiesCounter];
            rangedEnemy.GetComponent<ChampionController>().RePosition(position.position, position.eulerAngles);
            enemiesCounter++;
        }
    }

    private void ActorTookDamage(Actor attacker)
    {
        // Damage is reported only while some melee enemy of the wave is still alive.
        if (_deadsOnWave < _enemies.Count)
        {
            OnActorTookDamage?.Invoke();
        }
    }

    private void ActorDead()
    {
        _deadsOnWave++;
        // On the last melee death, detaches the damage and death handlers from every melee enemy.
        // The manager is still told about this death just below.
        if (_deadsOnWave == _enemies.Count)
        {
            for (int i = 0; i < _enemies.Count; i++)
            {
                ChampionController enemy = _enemies[i];
                enemy.OnActorTookDamage -= ActorTookDamage;
                enemy.OnActorDead -= ActorDead;
            }
        }
        OnActorDead?.Invoke();

    }

    private void ActorFinishedDeadAnimation()
    {
        _deadsAnimationOnWave++;
        // Fires OnActorDeadAnimationEnd only when the last melee death animation finishes. The
        // handler is detached from every enemy first, so the manager moves to the next wave once.
        if (_deadsAnimationOnWave == _enemies.Count)
        {
            for (int i = 0; i < _enemies.Count; i++)
            {
                ChampionController enemy = _enemies[i];
                enemy.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            }
            OnActorDeadAnimationEnd?.Invoke();
        }
    }
}
