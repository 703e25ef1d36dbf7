/*
 * Spawns and tracks the waves of melee enemy champions for a kiting drill and relays their damage,
 * death and death-animation events to listeners. The caller must call SetParameters first to load
 * the stats and champion pool. GenerateNewWave then clears the previous wave, builds a new one
 * with stats scaled by the wave index and places each enemy at a preset point. PlayWave sends the
 * wave at the player. The death counters are shared by the event handlers, which unsubscribe once
 * the whole wave has died, so each wave raises its end events only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class AimDodgeKitingSpawner : MonoBehaviour
{
    public Delegates.VoidVoidDelegate OnActorTookDamage;
    public Delegates.VoidVoidDelegate OnActorDead;
    public Delegates.VoidActorDelegate OnActorSpawned;
    public Delegates.VoidVoidDelegate OnActorDeadAnimationEnd;

    [SerializeField]
    private Transform[] _enemyPositions;

    /// <summary>
    /// Stored from SetParameters and never read here; the wave limit itself goes to Counter.Reset.
    /// </summary>
    private int _waveLength;
    /// <summary>
    /// Enemies per wave. Every loop over _enemies and every dead-count comparison uses this value
    /// instead of the list's count.
    /// </summary>
    private int _enemyLength = 1;

    private IEntityProperties _entityProperties;

    /// <summary>
    /// Deaths and finished death animations in the current wave, reset on each new wave and
    /// compared with _enemyLength.
    /// </summary>
    private int _deadsOnWave;
    private int _deadsAnimationOnWave;

    public CounterController Counter { get; private set; } = new CounterController(int.MaxValue);

    private List<ChampionController> _enemies = new List<ChampionController>();

    private string[] _keyNameChampions;
    private ChampionStatsDefinition _enemyStats;
    private ChampionStatsDefinition _enemyStatsIncrement;
    /// <summary>
    /// Starts at -1 so the first GenerateNewWave raises it to 0, which gives the first wave the
    /// base stats with no increment.
    /// </summary>
    private int currentWave = - 1;
    /// <summary>
    /// Resets the wave counter and wave index and loads base and per-wave stats. It keeps only
    /// melee AI champions as the pool the waves draw from.
    /// </summary>
    public void SetParameters(int maxWave, PlayerAndEnemyStatsDefinition statsDefinition)
    {

        _waveLength = maxWave;

        Counter.Reset(maxWave);
        currentWave = -1;

        _enemyStats = statsDefinition.enemyStats;
        _enemyStatsIncrement = statsDefinition.enemyStatsIncrement;

        // Swaps in a new list and does not destroy the enemies held in the old one.
        _enemies = new List<ChampionController>();
        List<ChampionSO> champions = ChampionManager.GetAiChampionList();
        _keyNameChampions = champions
            .Where(x => x.isMelee)
            .Select(x => x.keyName)
            .ToArray();
    }

    public Transform GetFirstEnemyTransform()
    {
        return _enemyPositions[0];
    }

    /// <summary>
    /// Clears the death counts and destroys any live wave without advancing the wave index or the
    /// counter.
    /// </summary>
    public void StartUp()
    {
        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;
        DestroyWaveActors();
    }

    public void GenerateNewWave()
    {
        currentWave++;
        Counter.AddCounter();

        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;
        DestroyWaveActors();

        // Picks champions so that each pass uses every pooled champion once before any repeats,
        // and the next pass never opens with the champion that closed the last one. With three
        // champions and five enemies, picks could be 2 and 0 at random, then 1 as the only one
        // left; the list then resets to {1}, so 0 or 2 comes at random, then the other.
        int enemyChampionsLength = _keyNameChampions.Length;
        List<int> indexesChampionsInWave = new List<int>();
        int index = -1;
        int cicles = 0;
        for (int i = 0; i < _enemyLength; i++)
        {
            if (cicles == enemyChampionsLength)
            {
                indexesChampionsInWave.Clear();
                indexesChampionsInWave.Add(index);
                cicles = 1;
            }

            // With one pick left in the pass, the remaining index is found directly rather than by
            // retrying random draws.
            if (cicles == enemyChampionsLength - 1)
            {
                for (index = 0; index < enemyChampionsLength; index++)
                {
                    if (!indexesChampionsInWave.Contains(index))
                        break;
                }
            }
            else
            {
                do
                {
                    index = UnityEngine.Random.Range(0, enemyChampionsLength);
                } while (indexesChampionsInWave.Contains(index));
            }

            indexesChampionsInWave.Add(index);
            cicles++;

            ChampionController context = ChampionFactory.CreateEnemy(ChampionManager.GetChampion(_keyNameChampions[index]), transform);

            // Listeners are told of the enemy before its stats are set below.
            OnActorSpawned?.Invoke(context);
            // Each stat grows linearly by wave. With base attack 10 and an increment of 2, the
            // third wave (index 2) gets 10 + 2 * 2 = 14.
            context.SetBaseAttackDamage(_enemyStats.attackDamage + _enemyStatsIncrement.attackDamage * currentWave);
            context.SetBaseMovementSpeed(_enemyStats.speed + _enemyStatsIncrement.speed * currentWave);
            context.SetMaxHealth(_enemyStats.health + _enemyStatsIncrement.health * currentWave);
            context.SetBaseAttackSpeed(_enemyStats.attackSpeed + _enemyStatsIncrement.attackSpeed * currentWave);

            context.OnActorTookDamage += ActorTookDamage;
            context.OnActorDead += ActorDead;
            context.OnActorFinishedDeadAnimation += ActorFinishedDeadAnimation;
            _enemies.Add(context);
        }

        // Enemy i goes to _enemyPositions[i], so there must be at least as many positions as
        // enemies.
        RepositionEnemies();
    }

    public void PlayWave()
    {
        for (int i = 0, l = _enemies.Count; i < l; i++)
        {
            _enemies[i].ToAttack(MobaTrainingParent.GetChampionPlayer());
        }
    }

    public bool AllEnemiesDead()
    {
        return _deadsOnWave == _enemyLength;
    }

    /// <summary>
    /// Unhooks the wave's events while some enemies are still alive, and idles the ones that are
    /// not dead. Once all have died, ActorDead has already removed the damage and death handlers.
    /// </summary>
    public void StopWave()
    {
        for (int i = 0; i < _enemyLength; i++)
        {
            ChampionController context = _enemies[i];
            if (_deadsOnWave < _enemyLength)
            {
                context.OnActorTookDamage -= ActorTookDamage;
                context.OnActorDead -= ActorDead;
            }
            if (_deadsOnWave < _enemyLength)
            {
                context.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            }
            if (context.GetState() != ActorStates.Dead)
            {
                context.ToIdle();
            }
        }

    }

    /// <summary>
    /// Also clears the shared MobaTrainingParent.enemies list before destroying this wave's
    /// objects.
    /// </summary>
    public void DestroyWaveActors()
    {
        MobaTrainingParent.enemies.Clear();
        for (int i = 0, l = _enemies.Count; i < l; i++)
        {
            Destroy(_enemies[i].gameObject);
        }
        _enemies.Clear();
    }

    private void RepositionEnemies()
    {
        int l = _enemies.Count;
        for (int i = 0; i < l; i++)
        {
            Transform pos = _enemyPositions[i];
            _enemies[i].RePosition(pos.position, pos.eulerAngles);
        }
    }

    private void ActorTookDamage(Actor attacker)
    {
        // Stops forwarding damage once the whole wave is dead.
        if (_deadsOnWave < _enemyLength)
        {
            OnActorTookDamage?.Invoke();
        }
    }

    private void ActorDead()
    {
        _deadsOnWave++;
        // The last death unhooks damage and death from every enemy. OnActorDead is still raised
        // for this final death.
        if (_deadsOnWave == _enemyLength)
        {
            for (int i = 0; i < _enemyLength; i++)
            {
                ChampionController context = _enemies[i];
                context.OnActorTookDamage -= ActorTookDamage;
                context.OnActorDead -= ActorDead;
            }
        }
        OnActorDead?.Invoke();
    }

    private void ActorFinishedDeadAnimation()
    {
        _deadsAnimationOnWave++;
        // Fires OnActorDeadAnimationEnd only when the last enemy's death animation finishes, after
        // unhooking all enemies from it.
        if (_deadsAnimationOnWave == _enemyLength)
        {
            for (int i = 0; i < _enemyLength; i++)
            {
                _enemies[i].OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            }
            OnActorDeadAnimationEnd?.Invoke();

        }
    }

}
