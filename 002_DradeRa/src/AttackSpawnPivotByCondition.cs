using UnityEngine;

// Note: points the weapons of this actor at another spawn point than the one authored on 'Actor' while its condition is met, and restores the authored one
// the moment it is not.
[RequireComponent(typeof(Actor))]
public class AttackSpawnPivotByCondition : MonoBehaviour
{
    [Tooltip("Spawn point used while the condition holds. The one authored on the actor covers the rest.")]
    [SerializeField]
    private Transform _pivot;

    [SerializeReference]
    [SubclassSelector]
    private IActorCondition _condition;

    private Actor _actor;
    private Transform _defaultSpawnPoint;
    private bool _subscribed;

    private void Awake()
    {
        _actor = GetComponent<Actor>();
        // Kept so both a false condition and OnDisable can return to the authored spawn point.
        _defaultSpawnPoint = _actor.attackSpawnPoint;
    }

    private void Start()
    {
        // Start and OnEnable both subscribe; the _subscribed flag prevents a double handler.
        Subscribe();
    }

    private void OnEnable()
    {
        Subscribe();
    }

    private void OnDisable()
    {
        if (!_actor)
        {
            return; // Actor was already destroyed, possibly because of a scene change
        }
        if (_subscribed)
        {
            _actor.OnAttackSpawning -= UsePivotForCurrentState;
            _subscribed = false;
        }
        _actor.attackSpawnPoint = _defaultSpawnPoint;
    }

    private void Subscribe()
    {
        if (_subscribed)
        {
            return;
        }
        _actor.OnAttackSpawning += UsePivotForCurrentState;
        _subscribed = true;
    }

    // the condition is read right before the spawn
    private void UsePivotForCurrentState()
    {
        // With no condition set the spawn point is left as it is, neither the pivot nor the
        // default.
        if (_condition == null)
        {
            return;
        }
        // A false condition resets to the default every shot, so the pivot never outlives the
        // state that chose it.
        if (!_condition.Evaluate(_actor))
        {
            _actor.attackSpawnPoint = _defaultSpawnPoint;
            return;
        }
        if (!_pivot)
        {
            Debug.LogError($">>>{nameof(AttackSpawnPivotByCondition)}: {name} has no pivot assigned, the shot leaves from the actor's default spawn point.");
            return;
        }
        _actor.attackSpawnPoint = _pivot;
    }
}
