/*
 * Builds the drill's dummy and enemy champion around its own transform and relays the enemy's
 * damage and death events. One of the two setters must run first: it stores the timed or survival
 * AI definition, centres the retreat area and records the melee and ranged champion keys.
 * SpawnEntities then picks the melee or ranged configuration to match the player's champion.
 * StopWave and the death handlers unsubscribe from the enemy so the relayed events stop.
 */
using UnityEngine;

public class SpacingTopMicrogameSpawner : MonoBehaviour
{
    private const int DUMMY_HEALTH = 700;
    private const int HEALTH_PER_SECOND = 75;

    public Delegates.VoidVoidDelegate OnActorTookDamage;
    public Delegates.VoidVoidDelegate OnActorDead;
    public Delegates.VoidVoidDelegate OnActorDeadAnimationEnd;

    private SpacingTopAIDefinition _spacingTopAIDefinition;
    private SpacingTopProgressionAIDefinition _spacingTopProgressionAIDefinition;

    private ChampionController _enemy;
    private Actor _dummy;
    public GameObject simpleDummy;
    [SerializeField]
    private ActorScriptableObject _defaultDummyActor;
    private bool _isSurvival;
    
    private int _distanceFromDummy;
    private ISpawnPositions _retreatCircularAreaPositions;

    private string _meleeChampionKey;
    private string _rangedChampionKey;

    private SingleChasingCasterDefinition meleeEnemyChampion;
    private SingleChasingCasterDefinition rangedEnemyChampion;
    
    private SingleChasingCasterLogaritmicDefinition meleeEnemyChampionLogaritmic;
    private SingleChasingCasterLogaritmicDefinition rangedEnemyChampionLogaritmic;
    
    private void Awake()
    {
        // Requires a RandomPositionCircularArea on this object, since both setters cast the field
        // back to that type.
        _retreatCircularAreaPositions = GetComponent<RandomPositionCircularArea>();
        ActorsTargetValidation.Player.SetActorValidation(ActorType.Dummy);
    }

    public void SetParameters(SpacingTopAIDefinition spacingTopAIDefinition, int distanceFromDummy,
        SingleChasingCasterDefinition meleeChampion, SingleChasingCasterDefinition rangedChampion)
    {
        // The retreat area is a circle from radius 0 to the converted defendingAreaRange, centred
        // where the spawner stands now, before SpawnEntities shifts it.
        _spacingTopAIDefinition = spacingTopAIDefinition;
        _distanceFromDummy = distanceFromDummy;

        ((RandomPositionCircularArea)_retreatCircularAreaPositions).SetProperties(transform.position, new RangeValues(0, EasingUtil.EspaceLolToUni(spacingTopAIDefinition.defendingAreaRange)));
        
        rangedEnemyChampion = rangedChampion;
        meleeEnemyChampion = meleeChampion;
        _meleeChampionKey = meleeEnemyChampion.GetChampion().GetChampionKey().ToString();
        _rangedChampionKey = rangedEnemyChampion.GetChampion().GetChampionKey().ToString();
        // This flag decides which stored definitions SpawnEntities passes to SpacingTopAI.
        _isSurvival = false;
    }
    
    public void SetParametersSurvival(SpacingTopProgressionAIDefinition spacingTopAIDefinition, int distanceFromDummy,
        SingleChasingCasterLogaritmicDefinition meleeChampion, SingleChasingCasterLogaritmicDefinition rangedChampion)
    {
        _spacingTopProgressionAIDefinition = spacingTopAIDefinition;
        _distanceFromDummy = distanceFromDummy;

        ((RandomPositionCircularArea)_retreatCircularAreaPositions).SetProperties(transform.position, new RangeValues(0, EasingUtil.EspaceLolToUni(spacingTopAIDefinition.defendingAreaRange)));
        
        rangedEnemyChampionLogaritmic = rangedChampion;
        meleeEnemyChampionLogaritmic = meleeChampion;
        _meleeChampionKey = meleeEnemyChampionLogaritmic.GetChampion().GetChampionKey().ToString();
        _rangedChampionKey = rangedEnemyChampionLogaritmic.GetChampion().GetChampionKey().ToString();
        _isSurvival = true;
    }

    public void SpawnEntities()
    {
        // Trace with the spawner at P, forward f and converted distance D. The spawner moves to P
        // − f·D, and the dummy, a child, is placed at P − f·D + f·D = P, the retreat-area centre.
        // The enemy is created under the shifted transform.
        transform.position -= transform.forward * EasingUtil.EspaceLolToUni(_distanceFromDummy);
        _dummy = Instantiate(simpleDummy, transform).GetComponent<Actor>();
        _dummy.RePosition(transform.position + transform.forward * EasingUtil.EspaceLolToUni(_distanceFromDummy), default);
        // Health is set on the object returned by Clone, which then replaces the serialized
        // reference. The dummy also gets a HealthOverTimeModifier set up with HEALTH_PER_SECOND.
        _defaultDummyActor = _defaultDummyActor.Clone();
        _defaultDummyActor.GetActorSO().health = DUMMY_HEALTH;
        _dummy.SetActor(_defaultDummyActor.GetActorSO());
        _dummy.SetHealth(DUMMY_HEALTH);
        _dummy.InitActor("Dummy", true);
        _dummy.gameObject.AddComponent<HealthOverTimeModifier>().SetParameters(HEALTH_PER_SECOND, true, 0);
        // IsMelee on the player's champion decides whether the melee or ranged key is used here,
        // and the matching definition is used below.
        _enemy = ChampionFactory.CreateEnemy(MobaTrainingParent.GetChampionPlayer().IsMelee() ? 
            ChampionManager.GetAiChampion(_meleeChampionKey) : ChampionManager.GetAiChampion(_rangedChampionKey), transform);
        var spacingTopAI = _enemy.gameObject.AddComponent<SpacingTopAI>();
        
        if (_isSurvival)
        {
            spacingTopAI.Initialize(_spacingTopProgressionAIDefinition,
                MobaTrainingParent.GetChampionPlayer().IsMelee() ? meleeEnemyChampionLogaritmic : rangedEnemyChampionLogaritmic, _retreatCircularAreaPositions);
        }
        else
        {
            spacingTopAI.Initialize(_spacingTopAIDefinition, MobaTrainingParent.GetChampionPlayer().IsMelee() ? meleeEnemyChampion : rangedEnemyChampion, _retreatCircularAreaPositions);
        }
        _dummy.SetTeam(_enemy.Team);

        _enemy.OnActorTookDamage += ActorTookDamage;
        _enemy.OnActorDead += ActorDead;
        _enemy.OnActorFinishedDeadAnimation += ActorFinishedDeadAnimation;
    }

    public ChampionController GetEnemy()
    {
        return _enemy;
    }

    public Actor GetDummy()
    {
        return _dummy;
    }

    public bool IsEnemyDead()
    {
        return _enemy.GetState() == ActorStates.Dead;
    }

    public void StopWave()
    {
        // If the enemy is already dead, ActorDead has removed the damage and death handlers, and
        // only the death-animation handler can still be attached.
        if (!IsEnemyDead())
        {
            _enemy.OnActorTookDamage -= ActorTookDamage;
            _enemy.OnActorDead -= ActorDead;
            _enemy.OnActorFinishedDeadAnimation -= ActorFinishedDeadAnimation;

            _enemy.DisableInput();
            _enemy.ForceStopMovement();
        }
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
        // The death-animation handler stays subscribed so OnActorDeadAnimationEnd can still fire.
        // It unsubscribes itself when it runs, so each relayed death event fires at most once.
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
