/*
 * Builds each wave of melee AI enemies for the kiting drill, sets their stats and reports their
 * damage, deaths and finished death animations through three delegates. A SetParameters overload
 * picks the non-survival or survival stat setup and resets Counter. GenerateNewWave advances
 * Counter after building a wave, and the drill reads it as the wave number. Per-wave counts of
 * deaths and finished animations decide when the whole wave is down, and at that point the enemy
 * handlers are removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
/// <summary>
///  Class KitingMicrogameSpawner. Spawns enemies.
/// </summary>
public class KitingMicrogameSpawner : MonoBehaviour
{
    /// <summary>
    /// Created with int.MaxValue as its maximum; each SetParameters overload resets it.
    /// </summary>
    public CounterController Counter { get; private set; } = new CounterController(int.MaxValue);
    public Delegates.VoidVoidDelegate OnActorTookDamage;
    public Delegates.VoidVoidDelegate OnActorDead;
    public Delegates.VoidVoidDelegate OnActorDeadAnimationEnd;

    [SerializeField] private Transform[] _enemyPositions;
    /// <summary>
    ///  List of enemies' Champion controllers.
    /// </summary>
    private List<ChampionController> _enemies = new List<ChampionController>();

    /// <summary>
    /// Wave size. It stays 1 in this class and bounds the spawn loop, the death checks and the
    /// number of spawn points needed.
    /// </summary>
    private int _enemyLength = 1;

    /// <summary>
    /// Grows when a wave starts playing, not when its enemies are created, and is never reset here.
    /// </summary>
    public int totalSpawnedEnemies;
    private ChampionStatsDefinition _enemyStatsIncrement;
    private FloatLogaritmic enemyAttackSpeed;
    private IntLogaritmic enemyHealth;
    private IntLogaritmic enemyAttackDamage;
    private IntLogaritmic enemySpeed;

    private int _deadsOnWave;
    private int _deadsAnimationOnWave;

    private string[] _keyNameChampions;
    private bool isSurvival;
    /// <summary>
    /// Must run before GenerateNewWave, which indexes _keyNameChampions. Both overloads call it
    /// last.
    /// </summary>
    public void SetParameters()
    {
        _enemies = new List<ChampionController>();

        var aux = ChampionManager.GetAiChampionList();
        _keyNameChampions = aux.Where(x => x.isMelee == true).Select(x => x.keyName).ToArray();
    }

    public void SetParameters(PlayerAndEnemyStatsDefinition playerAndEnemyStatsDefinition, int maxWave = int.MaxValue)
    {
        // maxWave becomes the counter's maximum, so the wave count of a training comes from here.
        Counter.Reset(maxWave);

        enemyAttackSpeed = new FloatLogaritmic(playerAndEnemyStatsDefinition.enemyStats.attackSpeed, Counter);
        enemyHealth = new IntLogaritmic(playerAndEnemyStatsDefinition.enemyStats.health, Counter);
        enemyAttackDamage = new IntLogaritmic(playerAndEnemyStatsDefinition.enemyStats.attackDamage, Counter);
        enemySpeed = new IntLogaritmic(playerAndEnemyStatsDefinition.enemyStats.speed, Counter);

        _enemyStatsIncrement = playerAndEnemyStatsDefinition.enemyStatsIncrement;

        isSurvival = false;
        SetParameters();
    }
    public void SetParameters(IntLogaritmic health, IntLogaritmic speed)
    {
        Counter.Reset(int.MaxValue);

        enemyHealth = health;
        enemyHealth.SetCycle(Counter);
        enemySpeed = speed;
        enemySpeed.SetCycle(Counter);

        // Survival sets no attack curves and uses an empty increment definition; GenerateNewWave
        // reads neither in survival.
        _enemyStatsIncrement = new ChampionStatsDefinition();
        isSurvival = true;
        SetParameters();
    }

    public Transform GetFirstEnemyTransform()
    {
        // Returns a spawn point rather than a spawned actor, so it works before any wave exists.
        return _enemyPositions[0];
    }

    public void StartUp()
    {
        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;

        DestroyWaveActors();
    }
    public void GenerateNewWave()
    {
        _deadsOnWave = 0;
        _deadsAnimationOnWave = 0;

        DestroyWaveActors();

        int listChampLength = _keyNameChampions.Length;

        List<int> champNumberList = new List<int>();
        int champNumber = -1;

        int sequenceChampNumber = 0;

        // Picks champion indices without repetition until every melee champion has appeared in
        // this call. A new round then starts with the last pick excluded, so no champion appears
        // twice in a row. Example with 3 champions and 4 enemies: random a, random b ≠ a, the
        // remaining c by scan, then random ≠ c. The list is local, so nothing carries over between
        // waves.
        for (int i = 0; i < _enemyLength; i++)
        {
            if (sequenceChampNumber == listChampLength)
            {
                champNumberList.Clear();
                champNumberList.Add(champNumber);
                sequenceChampNumber = 1;
            }

            // When only one unused index remains, a linear scan finds it instead of retrying
            // random picks.
            if (sequenceChampNumber == listChampLength-1)
            {
                champNumber = 0;
                for(;champNumber< listChampLength; champNumber++)
                {
                    if (!champNumberList.Contains(champNumber))
                        break;
                }
            }
            else
            {
                do
                {
                    // The integer Random.Range excludes its upper bound, so picks stay within 0 to
                    // listChampLength − 1. This needs at least one melee champion.
                    champNumber = Random.Range(0, listChampLength);
                } while (champNumberList.Contains(champNumber));
            }

            champNumberList.Add(champNumber);
            sequenceChampNumber++;

            ChampionController championController = ChampionFactory.CreateEnemy(ChampionManager.GetChampion(_keyNameChampions[champNumber]), transform);

            if (!isSurvival)
            {
                // Counter.Value is used as is because the counter is advanced only after the wave
                // is built, so wave 1 adds no increment.
                championController.SetBaseAttackDamage(enemyAttackDamage.GetValue() + _enemyStatsIncrement.attackDamage * Counter.Value);
                championController.SetBaseAttackSpeed(enemyAttackSpeed.GetValue() + _enemyStatsIncrement.attackSpeed * Counter.Value);
                championController.SetBaseMovementSpeed(enemySpeed.GetValue() + _enemyStatsIncrement.speed * Counter.Value);
                championController.SetMaxHealth(enemyHealth.GetValue() + _enemyStatsIncrement.health * Counter.Value);
            }
            else
            {
                championController.SetBaseMovementSpeed(enemySpeed.GetValue());
                championController.SetMaxHealth(enemyHealth.GetValue());
            }
            
            // These handlers are removed again in ActorDead, ActorFinishedDeadAnimation or
            // StopWave.
            championController.OnActorTookDamage += ActorTookDamage;
            championController.OnActorDead += ActorDead;
            championController.OnActorFinishedDeadAnimation += ActorFinishedDeadAnimation;
            
            _enemies.Add(championController);
        }
        // Needs at least as many spawn points as enemies. Counter is advanced only after the wave
        // is built.
        RepositionEnemies();
        Counter.AddCounter();
    }

    public void PlayWave()
    {
        for (int i = 0, count = _enemies.Count; i < count; i++)
        {
            totalSpawnedEnemies++;
            _enemies[i].ToAttack(MobaTrainingParent.GetChampionPlayer());
        }
    }

    //Check if all the enemies are dead
    public bool AllEnemiesDead()
    {
        return _deadsOnWave == _enemyLength;
    }

    public void StopWave()
    {
        for (int i = 0; i < _enemyLength; i++)
        {
            ChampionController championController = _enemies[i];

            // Detaches the handlers only while some enemy is alive. Once all have died, ActorDead
            // has already removed the damage and death handlers, and the animation handler stays
            // so the finished animations are still counted.
            if (_deadsOnWave < _enemyLength)
            {
                championController.OnActorTookDamage -= ActorTookDamage;
                championController.OnActorDead -= ActorDead;
            }
            if (_deadsOnWave < _enemyLength)
                championController.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            // Dead enemies are left alone, and any survivors stop in idle.
            if (championController.GetState() != ActorStates.Dead)
                championController.ToIdle();
        }
    }

    public void DestroyWaveActors()
    {
        // Clears the shared enemy list on MobaTrainingParent together with this spawner's own
        // list.
        MobaTrainingParent.enemies.Clear();
        for (int i = 0, count = _enemies.Count; i < count; i++)
        {
            Destroy(_enemies[i].gameObject);
        }

        _enemies.Clear();
    }

    private void RepositionEnemies()
    {
        for (int i = 0, count = _enemies.Count; i < count; i++)
        {
            Transform enemyTransform = _enemyPositions[i];
            _enemies[i].RePosition(enemyTransform.position, enemyTransform.eulerAngles);
        }
    }

    private void ActorTookDamage(Actor attacker)
    {
        // Hits landing after the whole wave has died are not forwarded.
        if (_deadsOnWave<_enemyLength)
            OnActorTookDamage?.Invoke();
    }
    private void ActorDead()
    {
        _deadsOnWave++;

        // On the last death, the damage and death handlers are removed from every enemy.
        // OnActorDead is still raised for each death, and the listener checks AllEnemiesDead.
        if (_deadsOnWave == _enemyLength)
        {
            for (int i = 0; i < _enemyLength; i++)
            {
                ChampionController championController = _enemies[i];

                championController.OnActorTookDamage -= ActorTookDamage;
                championController.OnActorDead -= ActorDead;
            }
        }

        OnActorDead?.Invoke();
    }

    private void ActorFinishedDeadAnimation()
    {
        _deadsAnimationOnWave++;

        // Only the last finished animation raises OnActorDeadAnimationEnd, once per wave.
        if (_deadsAnimationOnWave == _enemyLength)
        {
            for (int i = 0; i < _enemyLength; i++)
            {
                ChampionController championController = _enemies[i];
                championController.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;
            }

            OnActorDeadAnimationEnd?.Invoke();
        }
    }
}
