/*
 * Spawns and tracks the enemy champion of each wave, reporting its damage, death and
 * death-animation events to listeners through delegate fields. SetParameters sets the wave cap and
 * stat tables and collects the melee AI champion keys. GenerateNewWave destroys the previous wave,
 * picks a key, builds the enemy with stats scaled by the wave index and places it in its slot, and
 * PlayWave then sends it at the player. Death counts are compared with _enemyLength to decide when
 * a wave is over, and subscriptions are removed at that point so later events are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AimKitingSpawner : MonoBehaviour
{
    public Delegates.VoidVoidDelegate OnActorTookDamage;
    public Delegates.VoidVoidDelegate OnActorDead;
    public Delegates.VoidVoidDelegate OnActorDeadAnimationEnd;
    public Delegates.VoidActorDelegate OnActorSpawned;
    /// <summary>
    /// Shared with the manager's end handler; SetParameters resets it and each generated wave
    /// advances it.
    /// </summary>
    public CounterController Counter { get; private set; } = new CounterController(int.MaxValue);
    private List<ChampionController> _enemies = new List<ChampionController>();
    [SerializeField] private Transform[] _enemyPositions;

    private int _waveLength;
    private int _attackDamage;
    private float _movementSpeedMin;
    private float _movementSpeedMax;
    private ChampionStatsDefinition _enemyStats;
    private ChampionStatsDefinition _enemyStatsIncrement;

    /// <summary>
    /// Per-wave counts compared with _enemyLength, cleared by StartUp and GenerateNewWave.
    /// </summary>
    private int _deadsOnWave;
    private int _deadsAnimationOnWave;

    private string[] _keyNameChampions;

    public void SetParameters(int maxWave,PlayerAndEnemyStatsDefinition statsDefinition)
    {
        Counter.Reset(maxWave);
        // Starts at -1 so the first GenerateNewWave uses index 0, which gives the unscaled base
        // stats.
        currentWave = -1;
        _enemyStats = statsDefinition.enemyStats;
        _enemyStatsIncrement = statsDefinition.enemyStatsIncrement;
        _enemies = new List<ChampionController>();
        var aiChampionListSo = ChampionManager.GetAiChampionList();
        // Only melee AI champions are candidates for enemies.
        _keyNameChampions = aiChampionListSo.Where(x => x.isMelee == true).Select(x => x.keyName).ToArray();
    }

    public Transform GetFirstEnemyTransform()
    {
        // Returns the transform of enemy slot 0, not the spawned actor.
        return _enemyPositions[0];
    }

    public void StartUp()
    {
        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;
        DestroyWaveActors();
    }

    private int currentWave = -1;

    /// <summary>
    /// A wave counts as done once this many enemies die. It is 1 and never changes in this class,
    /// so each wave has one enemy.
    /// </summary>
    private int _enemyLength = 1;

    public void GenerateNewWave()
    {
        currentWave++;
        Counter.AddCounter();
        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;
        DestroyWaveActors();

        // passedItems and y are new on each call, so with several keys the else branch picks a
        // uniformly random index that does not depend on earlier waves. With exactly one key, the
        // for loop picks index 0.
        int keyNameLength = _keyNameChampions.Length;
        var passedItems = new List<int>();
        var itemIndex = -1;
        var y = 0;
        // Random champ
        if (y == keyNameLength)
        {
            passedItems.Clear();
            passedItems.Add(itemIndex);
            y = 1;
        }
        if (y == (keyNameLength - 1))
        {
            itemIndex = 0;
            for (; itemIndex < keyNameLength; itemIndex++)
            {
                if (!passedItems.Contains(itemIndex))
                    break;
            }
        }
        else
        {
            itemIndex = -1;
            //selecting new random item which was not selected last 
            do
                itemIndex = UnityEngine.Random.Range(0, keyNameLength);
            while (passedItems.Contains(itemIndex));
        }

        passedItems.Add(itemIndex);
        y++;

        ChampionController enemy = ChampionFactory.CreateEnemy(ChampionManager.GetChampion(_keyNameChampions[itemIndex]),transform);
        // Listeners, such as the manager's buff, run before the stats below are set.
        OnActorSpawned?.Invoke(enemy);
        // Stats grow linearly with the wave index; for example, health 500 with increment 50 gives
        // 500 on the first wave and 600 on the third (index 2).
        enemy.SetBaseAttackDamage((_enemyStats.attackDamage) + (_enemyStatsIncrement.attackDamage * currentWave));
        enemy.SetBaseMovementSpeed(_enemyStats.speed + (_enemyStatsIncrement.speed * currentWave));
        enemy.SetMaxHealth(_enemyStats.health + (_enemyStatsIncrement.health * currentWave));
        enemy.SetBaseAttackSpeed(_enemyStats.attackSpeed + (_enemyStatsIncrement.attackSpeed * currentWave));
        enemy.OnActorTookDamage += ActorTookDamage;
        enemy.OnActorDead += ActorDead;
        enemy.OnActorFinishedDeadAnimation += ActorFinishedDeadAnimation;
        _enemies.Add(enemy);
        // Each enemy takes the slot with the same index as its place in the list.
        RepositionEnemies();
    }

    public void PlayWave()
    {
        for (int j = _enemies.Count, i = 0; i < j; i++)
        {
            _enemies[i].ToAttack(MobaTrainingParent.GetChampionPlayer());
        }
    }

    public bool AllEnemiesDead()
    {
        return _deadsOnWave == _enemyLength;
    }

    public void StopWave()
    {
        // Handlers are removed only while the wave is unfinished, because ActorDead already
        // removed the damage and death handlers at the last death. Enemies still alive are set to
        // idle.
        for (var i = 0; i < _enemyLength; i++)
        {
            var enemy = _enemies[i];
            if(_deadsOnWave < _enemyLength)
                enemy.OnActorTookDamage -= ActorTookDamage;
            if(_deadsOnWave < _enemyLength)
                enemy.OnActorDead -= ActorDead;
            if(_deadsOnWave < _enemyLength)
                enemy.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            if(enemy.GetState() != ActorStates.Dead)
                enemy.ToIdle();
        }
    }

    public void DestroyWaveActors()
    {
        // Also clears the static enemies list on MobaTrainingParent.
        MobaTrainingParent.enemies.Clear();
        var i = 0;
        var j = _enemies.Count;
        for (; i < j; i++)
        {
            Destroy(_enemies[i].gameObject);
        }

        _enemies.Clear();
    }

    private void RepositionEnemies()
    {
        var i = 0;
        var j = _enemies.Count;
        for (; i < j; i++)
        {
            Transform t = _enemyPositions[i];
            _enemies[i].RePosition(t.position, t.eulerAngles);
        }
    }

    private void ActorTookDamage(Actor attacker)
    {
        // Damage reports stop once every enemy in the wave is dead.
        if(_deadsOnWave < _enemyLength)
            OnActorTookDamage?.Invoke();
    }
    
    private void ActorDead()
    {
        _deadsOnWave += 1;
        // At the last death the damage and death handlers are removed, but the animation handler
        // stays so the animation end can still be counted.
        if (_deadsOnWave == _enemyLength)
        {
            for (var i = 0; i < _enemyLength; i++)
            {
                var enemy = _enemies[i];
                enemy.OnActorTookDamage -= ActorTookDamage;
                enemy.OnActorDead -= ActorDead;
            }
        }
        // Listeners are notified on every death, not only on the last one.
        OnActorDead?.Invoke();
    }
    
    private void ActorFinishedDeadAnimation()
    {
        _deadsAnimationOnWave += 1;
        if (_deadsAnimationOnWave == _enemyLength)
        {
            for (int i = 0; i < _enemyLength; i++)
            {
                _enemies[i].OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            }
            // Raised only after every enemy has finished its death animation, which lets the
            // manager start the next wave or end the series.
            OnActorDeadAnimationEnd?.Invoke();
        }
    }
}
