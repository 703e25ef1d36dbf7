/*
 * Spawns the single enemy for each wave of the auto spacing microgame at this object's transform
 * and relays its events. One SetParameters overload configures the stats and the shared Counter.
 * Each GenerateNewWave then advances Counter, replaces the old enemy with a randomly chosen ranged
 * champion, and applies its stats and a ChaseEvadeAI. It also subscribes to the enemy's damage,
 * death and death-animation events, which are re-raised through the public delegates. StopWave and
 * DestroyEnemy end a wave early or remove the enemy.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class AutoSpacingMicrogameSpawner : MonoBehaviour
{
    public Delegates.VoidVoidDelegate OnActorTookDamage;
    public Delegates.VoidVoidDelegate OnActorDead;
    public Delegates.VoidVoidDelegate OnActorDeadAnimationEnd;

    /// <summary>
    /// Wave counter bound to every logarithmic stat below, through their constructors or SetCycle.
    /// </summary>
    public CounterController Counter { get; private set; } = new CounterController(int.MaxValue);
    private ChampionStatsDefinition _enemyStatsIncrement;
    private FloatLogaritmic _enemyAttackSpeed;
    private IntLogaritmic _enemyHealth;
    private IntLogaritmic _enemyAttackDamage;
    private IntLogaritmic _enemySpeed;
    private IntLogaritmic _enemyAttackRange;
    private ChaseEvadeAIData _aiData;

    private string[] _keyNameChampions;
    private int _previousChampionId;
    private ChampionController _enemy;
    private bool _isSurvival;
    
    public void SetParameters()
    {
        var listChampionSo = ChampionManager.GetAiChampionList();
        // Only non-melee champions are kept as spawn candidates.
        _keyNameChampions = listChampionSo.Where(x => !x.isMelee).Select(x => x.keyName).ToArray();
    }

    /// <summary>
    /// Standard mode: Counter is reset with maxWave, and each stat also grows linearly by
    /// enemyStatsIncrement per wave (see SetEnemyProperties).
    /// </summary>
    public void SetParameters(PlayerAndEnemyStatsDefinition statsDefinition, int attackRange, ChaseEvadeAIData aiData, int maxWave = int.MaxValue)
    {
        Counter.Reset(maxWave);
        _enemyAttackSpeed = new FloatLogaritmic(statsDefinition.enemyStats.attackSpeed, Counter);
        _enemyHealth = new IntLogaritmic(statsDefinition.enemyStats.health, Counter);
        _enemyAttackDamage = new IntLogaritmic(statsDefinition.enemyStats.attackDamage, Counter);
        _enemySpeed = new IntLogaritmic(statsDefinition.enemyStats.speed, Counter);
        _enemyAttackRange = new IntLogaritmic(attackRange, Counter);
        _aiData = aiData;
        _enemyStatsIncrement = statsDefinition.enemyStatsIncrement;
        _isSurvival = false;
        SetParameters();
    }
    
    /// <summary>
    /// Survival mode: the stat objects arrive already built and are only rebound to Counter. The
    /// increment is an empty definition, and attack damage is never set on the enemy in this mode.
    /// </summary>
    public void SetParameters(IntLogaritmic health, IntLogaritmic speed, IntLogaritmic range, FloatLogaritmic attackSpeed, ChaseEvadeAIData aiData)
    {
        Counter.Reset(int.MaxValue);
        _enemyHealth = health;
        _enemyHealth.SetCycle(Counter);
        _enemySpeed = speed;
        _enemySpeed.SetCycle(Counter);
        _enemyAttackSpeed = attackSpeed;
        _enemyAttackSpeed.SetCycle(Counter);
        _enemyAttackRange = range;
        _enemyAttackRange.SetCycle(Counter);
        _aiData = aiData;
        _enemyStatsIncrement = new ChampionStatsDefinition();
        _isSurvival = true;
        SetParameters();
    }

    public void StartUp()
    {
        DestroyEnemy();
    }

    public void GenerateNewWave()
    {
        Counter.AddCounter();
        DestroyEnemy();

        int championId;
        do
        {
            // Rerolls until the pick differs from the previous wave's champion. With a single
            // candidate the repeat is accepted, so the loop can't spin forever.
            championId = Random.Range(0, _keyNameChampions.Length);
        } while (_previousChampionId == championId && _keyNameChampions.Length > 1);

        _enemy = ChampionFactory.CreateEnemy(ChampionManager.GetChampion(_keyNameChampions[championId]), transform);
        SetEnemyProperties();
        _enemy.OnActorTookDamage += ActorTookDamage;
        _enemy.OnActorDead += ActorDead;
        _enemy.OnActorFinishedDeadAnimation += ActorFinishedDeadAnimation;
        RepositionEnemy();
        _previousChampionId = championId;
    }
    
    private void SetEnemyProperties()
    {
        if (!_isSurvival)
        {
            // Each stat is the logarithmic value plus increment × (wave − 1); for example,
            // Counter.Value 3 and a health increment of 50 add 100 health.
            _enemy.SetBaseAttackDamage(_enemyAttackDamage.GetValue() + _enemyStatsIncrement.attackDamage * (Counter.Value - 1));
            _enemy.SetBaseAttackSpeed(_enemyAttackSpeed.GetValue() + (_enemyStatsIncrement.attackSpeed * (Counter.Value - 1)));
            _enemy.SetBaseMovementSpeed(_enemySpeed.GetValue() + _enemyStatsIncrement.speed * (Counter.Value - 1));
            _enemy.SetMaxHealth(_enemyHealth.GetValue() + _enemyStatsIncrement.health * (Counter.Value - 1));
            _enemy.SetBaseAttackRange(_enemyAttackRange.GetValue() + _enemyStatsIncrement.attackRange * (Counter.Value - 1));
        }
        else
        {
            _enemy.SetBaseMovementSpeed(_enemySpeed.GetValue());
            _enemy.SetBaseAttackSpeed(_enemyAttackSpeed.GetValue());
            _enemy.SetMaxHealth(_enemyHealth.GetValue());
            _enemy.SetBaseAttackRange(_enemyAttackRange.GetValue());
        }

        _enemy.gameObject.AddComponent<ChaseEvadeAI>().InitializeAI(_aiData);
    }

    public ChampionController GetEnemy() => _enemy;

    public bool IsEnemyDead() => _enemy.GetState() == ActorStates.Dead;
    
    public void StopWave()
    {   
        // Only a living enemy is unsubscribed and idled; a dead one drops its handlers in
        // ActorDead and ActorFinishedDeadAnimation.
        if (!IsEnemyDead())
        {
            _enemy.OnActorTookDamage -= ActorTookDamage;
            _enemy.OnActorDead -= ActorDead;
            _enemy.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            _enemy.ToIdle();
        }
    }

    public void DestroyEnemy()
    {
        // Clears the shared static enemies list before destroying the current enemy. This also
        // runs when no enemy exists, as it does from StartUp.
        MobaTrainingParent.enemies.Clear();
        if(_enemy != null)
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
        if (!IsEnemyDead())
        {
            OnActorTookDamage?.Invoke();
        }
    }

    private void ActorDead()
    {
        // The death-animation handler stays subscribed so OnActorDeadAnimationEnd can still fire;
        // it unsubscribes itself when called.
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
