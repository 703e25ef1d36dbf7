/*
 * Targeting and auto-attack for the player sphere. Each LateUpdate it arms attack-move, handles
 * the stop key and starts an attack through AttackHandlerWarmup once the selected sphere is in
 * range; otherwise it picks a target from the sphere under the cursor. PlayerSphereWarmupMovement
 * reads the selected target and steers toward it. The target is cleared when an attack starts, the
 * player stops or the sphere dies. Initialize must run before LateUpdate, because it creates the
 * attack handler and sets range and speed.
 */
using UnityEngine;

public class PlayerSphereWarmupAttack : MonoBehaviour
{
    private EnemySphereKitingWarmUp _target;
    private AttackHandlerWarmup _attackHandler;
    private FloatLogaritmic _autoAttackSpeed;
    private PlayerSphereWarmupMovement _playerMovement;

    [SerializeField] private Transform _attackRange;
    [SerializeField] private SpriteRenderer _autoAttackRangeRenderer;
    [SerializeField] private SpriteRenderer _autoAttackCooldownRenderer;

    private float _range;
    private float _windUpPercentage;
    /// <summary>
    /// True while attack-move is armed; only then does a select click count as an attack command.
    /// </summary>
    private bool _attacking;

    public AttackHandlerWarmup AttackHandler => _attackHandler;

    public void EndAttack()
    {
        SetAutoAttackActiveState(false);
    }

    private void Start()
    {
        // The movement component is optional, so every call into it below is null-checked.
        if (TryGetComponent(out PlayerSphereWarmupMovement playerSphereKitingWarmUpMovement))
        {
            _playerMovement = playerSphereKitingWarmUpMovement;
        }
        _autoAttackRangeRenderer.enabled = true;
        // EndAttack turns off what the previous line enabled, leaving the range indicator hidden
        // and the cursor at default.
        EndAttack();
    }

    public void Initialize(float range, float windUpPercentage, FloatLogaritmic attackSpeed)
    {
        _range = range;
        _windUpPercentage = windUpPercentage;
        _autoAttackSpeed = attackSpeed;

        _attackRange.transform.localScale = Vector3.one * _range;

        // The handler is added at runtime, so AttackHandler stays null until this method runs.
        _attackHandler = this.gameObject.AddComponent<AttackHandlerWarmup>();
        _attackHandler.SetOwnerWarmUp(this);
        _attackHandler.SetVisuals(_autoAttackRangeRenderer, _autoAttackCooldownRenderer);
    }

    private void LateUpdate()
    {
        // Running in LateUpdate, these checks see the position that the movement component already
        // produced in this frame's Update.
        CheckAttackAreaState();

        if (InputManager.GetKeyDown(KeyAction.evtPlayerStopPosition))
        {
            _attackHandler.InterruptAttack();
            if (_playerMovement != null)
            {
                _playerMovement.ResetMove();
            }
            _target = null;
            return;
        }

        // Once the target is in range and no attack is running, the attack begins, movement stops
        // and _target is cleared so that movement no longer chases it.
        if (_target != null && IsInsideAutoRange(_target.transform.position, _target.currentSize) && !_attackHandler.IsAttacking())
        {
            _attackHandler.StartAttack(_target);
            if (_playerMovement != null)
            {
                _playerMovement.ResetMove();
            }
            _target = null;
            return;
        }

        SetAutoAttack();
    }

    private bool IsTryingToAttack()
    {
        return (_attacking && InputManager.GetKeyDown(KeyAction.evtPlayerSelectClick)) || InputManager.IsAnyAttackKeyDown();
    }

    public bool AttackAreaActive()
    {
        return _autoAttackRangeRenderer.enabled;
    }

    private void SetAutoAttack()
    {
        if (!IsTryingToAttack())
        {
            return;
        }

        Vector3 worldMousePoint = CameraController.MainCamera.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
        RaycastHit2D raycastHit2D = Physics2D.Raycast(new Vector2(worldMousePoint.x,
                                                                   worldMousePoint.y),
                                                                   Vector2.zero);

        if (raycastHit2D.collider != null)
        {
            EnemySphereKitingWarmUp target = raycastHit2D.collider.GetComponent<EnemySphereKitingWarmUp>();

            // Re-selecting the current target keeps the running attack going without interruption.
            if (_target == target)
            {
                //Skip
                return;
            }

            // GetComponent returns null for a collider without a sphere, which clears the target
            // the same way clicking empty ground does.
            _target = target;
        }
        else
        {
            _target = null;
        }

        // Any new command cancels a running attack and disarms attack-move.
        _attackHandler.InterruptAttack();
        SetAutoAttackActiveState(false);
    }

    private bool IsInsideAutoRange(Vector3 targetPosition, float targetWidth)
    {
        // The sphere size is scaled by 2.56 and subtracted from the centre distance; with range 3,
        // distance 3.5 and size 0.25, 3.5 − 0.64 = 2.86 ≤ 3, so the sphere is in range.
        return Vector3.Distance(transform.position,
                                targetPosition) - (targetWidth * 2.56f) <= _range;
    }

    private void CheckAttackAreaState()
    {
        if (InputManager.GetKeyDown(KeyAction.evtPlayerAttackMove))
        {
            SetAutoAttackActiveState(true);
        }
    }

    private void SetAutoAttackActiveState(bool newState)
    {
        _attacking = newState;
        _autoAttackRangeRenderer.enabled = newState;
        CursorController.instance.SetCursor(newState ? CursorSprite.MoveAttack : CursorSprite.Default);
    }

    public void TargetDied(EnemySphereKitingWarmUp target)
    {
        // Deaths of spheres other than the current target are ignored; otherwise the attack and
        // movement are reset.
        if (_target != target)
        {
            return;
        }

        _attackHandler.InterruptAttack();
        if (_playerMovement != null)
        {
            _playerMovement.ResetMove();
        }
        _target = null;
    }

    public EnemySphereKitingWarmUp GetTarget()
    {
        return _target;
    }

    public float GetWindUpTime()
    {
        return GetAttackDuration() * GetWindUpPercentage();
    }

    public float GetWindUpPercentage()
    {
        return _windUpPercentage;
    }

    public float GetAttackDuration()
    {
        // Attacks per second become seconds per attack, so speed 2 gives 0.5 s and, with
        // windUpPercentage 0.3, GetWindUpTime returns 0.15 s; a speed of zero gives infinity.
        return 1f / _autoAttackSpeed.GetValue();
    }
}
