/*
 * Spawns one AI champion per wave at this transform. It sets the champion's stats from
 * progressions tied to Counter and attaches a fleeing AI aimed at the evade target. Counter is
 * shared with those progressions and advances after each spawn, so each wave reads the count left
 * by the waves before it. Damage, death and death-animation events are passed on to the public
 * delegates, with subscriptions dropped as the enemy dies or the wave stops. A parameter overload
 * must run before GenerateNewWave, because both fill the champion list.
 */
using System;
using System.Linq;
using UnityEngine;

public class OffensiveKitingMicrogameSpawner : MonoBehaviour
{
    private const float DISTANCE_FROM_TOWER = 5;
    public CounterController Counter { get; private set; } = new CounterController(int.MaxValue);

    public Delegates.VoidVoidDelegate OnActorTookDamage;
    public Delegates.VoidVoidDelegate OnActorDead;
    public Delegates.VoidVoidDelegate OnActorDeadAnimationEnd;
    public Delegates.VoidVoidDelegate OnActorReachedDestination;

    private ChampionStatsDefinition _enemyStatsIncrement;
    private IntLogaritmic _enemyHealth;
    private IntLogaritmic _enemyAttackDamage;
    private IntLogaritmic _enemySpeed;
    private Transform _enemyTargetEvade;
    private float _towerRange;
    private string[] _keyNameChampions;
    private int _previousChampionId = 0;
    private ChampionController _enemy;
    private bool _isSurvival;

    public void SetParameters()
    {
        // The list must hold at least one champion: with an empty list Random.Range returns 0 and
        // the indexing fails.
        _keyNameChampions =
            ChampionManager.GetAiChampionList().Select(x => { return x.keyName; }).ToArray();
    }

    public void SetParameters(PlayerAndEnemyStatsDefinition statsDefinition, Transform target, float towerRange, int maxWave = int.MaxValue)
    {
        Counter.Reset(maxWave);

        // Built on Counter, so these values move with each wave's count.
        _enemyHealth = new IntLogaritmic(statsDefinition.enemyStats.health, Counter);
        _enemyAttackDamage = new IntLogaritmic(statsDefinition.enemyStats.attackDamage, Counter);
        _enemySpeed = new IntLogaritmic(statsDefinition.enemyStats.speed, Counter);

        _enemyTargetEvade = target;
        _enemyStatsIncrement = statsDefinition.enemyStatsIncrement;
        _towerRange = towerRange;

        _isSurvival = false;
        
        SetParameters();
    }

    public void SetParameters(IntLogaritmic health, IntLogaritmic speed, Transform target, float towerRange)
    {
        Counter.Reset(int.MaxValue);

        _enemyHealth = health;
        // The passed progressions are bound to this Counter so they advance with waves. Survival
        // sets no attack damage and no increments.
        _enemyHealth.SetCycle(Counter);
        _enemySpeed = speed;
        _enemySpeed.SetCycle(Counter);
        _enemyTargetEvade = target;
        _enemyStatsIncrement = new ChampionStatsDefinition();
        _towerRange = towerRange;

        _isSurvival = true;
        
        SetParameters();
    }

    public void StartUp()
    {
        DestroyEnemy();
    }

    public void GenerateNewWave()
    {
        DestroyEnemy();

        int newID;
        do
        {
            // Rolls again while the pick matches the previous one, unless there is only one
            // champion. Because _previousChampionId starts at 0, with two or more champions the
            // first wave never uses index 0.
            newID = UnityEngine.Random.Range(0, _keyNameChampions.Length);
        } while (_previousChampionId == newID && _keyNameChampions.Length > 1);

        _enemy = ChampionFactory.CreateEnemy(ChampionManager.GetChampion(_keyNameChampions[newID]), transform);
        SetEnemyProperties();
        
        _enemy.OnActorTookDamage += ActorTookDamage;
        _enemy.OnActorDead += ActorDead;
        _enemy.OnActorFinishedDeadAnimation += ActorFinishedDeadAnimation;
        RepositionEnemy();

        _previousChampionId = newID;
        
        // Added after the stats are set, so the next wave reads a count one higher.
        Counter.AddCounter();
    }

    private void SetEnemyProperties()
    {
        if (!_isSurvival)
        {
            // Linear growth on top of the progression: with increment 5 and Counter.Value 3,
            // attack damage gets +15; wave 1 reads 0 and adds none.
            _enemy.SetBaseAttackDamage(_enemyAttackDamage.GetValue() + _enemyStatsIncrement.attackDamage * Counter.Value);
            _enemy.SetBaseMovementSpeed(_enemySpeed.GetValue() + _enemyStatsIncrement.speed * Counter.Value);
            _enemy.SetMaxHealth(_enemyHealth.GetValue() + _enemyStatsIncrement.health * Counter.Value);
        }
        else
        {
            _enemy.SetBaseMovementSpeed(_enemySpeed.GetValue());
            _enemy.SetMaxHealth(_enemyHealth.GetValue());
        }

        var sc = _enemy.gameObject.AddComponent<FleeWhenPlayerInputAI>();
        // Each spawned champion gets a new flee AI component, given the fixed distance of 5.
        sc.InitializeAI(_enemyTargetEvade, DISTANCE_FROM_TOWER);
        // The lambda reads the delegate field when it fires, so subscribers added later are still
        // reached.
        sc.OnEnemyDestinationReached += () => OnActorReachedDestination?.Invoke();
    }

    public ChampionController GetEnemy()
    {
        return _enemy;
    }

    public bool IsEnemyDead()
    {
        return _enemy.GetState() == ActorStates.Dead;
    }

    public void StopWave()
    {
        // A dead enemy already dropped the damage and death handlers in ActorDead. _enemy must be
        // non-null here.
        if (IsEnemyDead() == false)
        {
            _enemy.OnActorTookDamage -= ActorTookDamage;
            _enemy.OnActorDead -= ActorDead;
            _enemy.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            _enemy.ToIdle();
        }
    }

    public void DestroyEnemy()
    {       
        // The shared enemies list is cleared on every call, even when there is no enemy.
        MobaTrainingParent.enemies.Clear();
        
        if (_enemy != null)
        {
            Destroy(_enemy.gameObject);
        }
        _enemy = null;
    }

    private void RepositionEnemy()
    {
        _enemy.RePosition(transform.position, transform.eulerAngles);
    }

    private void ActorTookDamage(Actor attacker)
    {
        if (IsEnemyDead() == false)
        {
            OnActorTookDamage?.Invoke();
        }
    }

    private void ActorDead()
    {
        // The death-animation handler is kept so that the animation's end is still passed on.
        _enemy.OnActorTookDamage -= ActorTookDamage;
        _enemy.OnActorDead -= ActorDead;
        OnActorDead?.Invoke();
    }
    
    private void ActorFinishedDeadAnimation()
    {
        _enemy.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
        OnActorDeadAnimationEnd?.Invoke();
    }
}
