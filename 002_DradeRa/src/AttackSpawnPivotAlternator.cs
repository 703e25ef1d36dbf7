using UnityEngine;

// Note: between two shots it switches which of a group of pivots the weapons spawn from.
[RequireComponent(typeof(Actor))]
public class AttackSpawnPivotAlternator : MonoBehaviour
{
    [SerializeField]
    private Transform[] _pivots;

    // Note: an int animator parameter holding the index of the weapon the attack being animated starts with. When it is set, the pivots follow the animation
    // whenever an attack starts. When it is empty, or the animator does not have it, the pivots cycle on their own starting with the first, and the missing
    // parameter is logged once.
    [Tooltip("Int Animator parameter holding the index of the weapon the attack being animated starts with")]
    [SerializeField]
    private string _attackIndexParameter = "";

    private Actor _actor;
    private Transform _defaultSpawnPoint;
    private int _pivotIndex;
    private int _attackIndexHash;
    private bool _attackIndexProbed;
    private bool _hasAttackIndex;
    private bool _subscribed;

    private void Awake()
    {
        _actor = GetComponent<Actor>();
        // Kept so OnDisable can restore the spawn point this component overrides.
        _defaultSpawnPoint = _actor.attackSpawnPoint;
    }

    // subscribing is retried here, because the actor's AttackHandler may not be set yet when OnEnable first runs
    private void Start()
    {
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
            // Subscribing needs both Start and OnEnable; the _subscribed flag keeps the second
            // call from adding the handlers twice.
            return; // Actor was already destroyed, possibly because of a scene change
        }
        if (_subscribed)
        {
            _actor.OnAttackSpawning -= UseNextPivot;
            _subscribed = false;
            if (_actor.AttackHandler)
            {
                _actor.AttackHandler.OnStartedAttack -= SyncWithAnimator;
            }
        }
        _actor.attackSpawnPoint = _defaultSpawnPoint;
    }

    private void Subscribe()
    {
        if (_subscribed || !_actor.AttackHandler)
        {
            return; // no AttackHandler to subscribe to yet
        }
        // Every fresh subscription restarts the cycle from the first pivot.
        _pivotIndex = 0;
        _actor.OnAttackSpawning += UseNextPivot;
        // re-align with the animation whenever a new attack starts
        _actor.AttackHandler.OnStartedAttack += SyncWithAnimator;
        _subscribed = true;
    }

    private void SyncWithAnimator()
    {
        int attackIndex;
        if (TryReadAnimatorAttackIndex(out attackIndex))
        {
            _pivotIndex = attackIndex;
        }
    }

    private void UseNextPivot()
    {
        if (_pivots == null || _pivots.Length == 0)
        {
            return;
        }
        // The stored index may run past the array or come from the animator, so it is wrapped
        // before use; the next shot takes the following pivot.
        int pivotIndex = Wrap(_pivotIndex);
        _pivotIndex = pivotIndex + 1;
        // A null slot is still counted, so the shot after it moves on to the next pivot.
        if (!_pivots[pivotIndex])
        {
            Debug.LogError($">>>{nameof(AttackSpawnPivotAlternator)}: {name} has no pivot {pivotIndex}, the shot keeps the previous spawn point.");
            return;
        }
        _actor.attackSpawnPoint = _pivots[pivotIndex];
    }

    // Note: false when the parameter is not configured or the animator is not there, which keeps the default cycling behavior.
    // The hash and the parameter list are probed only once.
    private bool TryReadAnimatorAttackIndex(out int attackIndex)
    {
        attackIndex = 0;
        if (string.IsNullOrEmpty(_attackIndexParameter))
        {
            return false;
        }
        Animator animator = _actor.AnimatorController?.Animator;
        if (!animator)
        {
            return false;
        }
        // The parameter list is scanned once; a later change to the parameter name is not picked
        // up.
        if (!_attackIndexProbed)
        {
            _attackIndexProbed = true;
            _attackIndexHash = Animator.StringToHash(_attackIndexParameter);
            _hasAttackIndex = System.Linq.Enumerable.Any(animator.parameters, parameter => parameter.nameHash == _attackIndexHash && parameter.type == AnimatorControllerParameterType.Int);
            if (!_hasAttackIndex)
            {
                Debug.LogError($">>>{nameof(AttackSpawnPivotAlternator)}: {name} declares the int parameter '{_attackIndexParameter}', which its animator does not have. The pivots will cycle on their own.");
            }
        }
        if (!_hasAttackIndex)
        {
            return false;
        }
        attackIndex = animator.GetInteger(_attackIndexHash);
        return true;
    }

    // a negative or out-of-range index, which the animator parameter can bring, still has to land on one of the pivots
    private int Wrap(int index)
    {
        // The double modulo keeps negative indices in range: with 3 pivots, -1 gives (-1 % 3 + 3)
        // % 3 = 2, and 4 gives 1.
        return (index % _pivots.Length + _pivots.Length) % _pivots.Length;
    }
}
