/*
 * Drives the champion from the movement keys and a held select click. The click locks onto an
 * enemy or monster, the movement keys walk toward a navmesh point ahead of the champion, and while
 * a locked target stays valid the controller auto-attacks it, chases it, or kites. Each
 * ProcessInput call runs target selection, then either attack handling or plain movement, then the
 * character-menu key. _lockedTarget, _lastAttackDispatchTime and the attack handler's timing are
 * the shared state. During the wind-up plus _windUpSafetyBuffer, the lock cannot be broken and the
 * champion holds still facing the target.
 */
using UnityEngine;

public class PlayerWASDInputController : APlayerInputComponent
{
    private Camera _camera;
    
    // Settings
    private const float MOVEMENT_OFFSET = 2f;
    /// <summary>
    /// Raised with true on menu key down, and with false on key up or when input is disabled, so a
    /// listener is also released when input is switched off.
    /// </summary>
    public Delegates.VoidBoolDelegate OnShowAdvancedStatsClick;
    
    [Header("Kiting Settings")]
    [SerializeField, Tooltip("Extra time (in seconds) to wait after WindUp before allowing movement.")] 
    private float _windUpSafetyBuffer = 0.05f;
    
    [SerializeField, Tooltip("Minimum time (in seconds) between attacks while moving/stutter-stepping. Acts as a speed cap/nerf.")]
    private float _movingAttackInterval = 0.56f;

    /// <summary>
    /// Set only by a held select click over Enemies or Monsters, and cleared by movement keys
    /// outside the wind-up window. A dead or inactive target is bypassed but stays stored.
    /// </summary>
    private Actor _lockedTarget;
    private bool _isAttacking;
    /// <summary>
    /// Time.time of the last attack sent by HandleAutoAttackBehavior, used for the throttle while
    /// moving.
    /// </summary>
    private float _lastAttackDispatchTime;
    private IdleCounter _idleCounter;

    public PlayerWASDInputController(ChampionController championController) : base(championController)
    {
        _camera = CameraController.MainCamera;
        // Looked up once here and may be null; every use goes through the null-conditional
        // operator.
        _idleCounter = Object.FindObjectOfType<IdleCounter>();
    }

    protected override void ProcessInput()
    {
        // Selection runs first so that a lock made or broken this frame already decides which
        // branch below runs.
        HandleTargetSelection();

        // Only handle behaviors if we have a locked target
        if (_lockedTarget != null && IsTargetValid(_lockedTarget))
        {
            HandleAutoAttackBehavior();
        }
        else
        {
            // If no target, just process movement (allows standard pathfinding)
            HandleMovementInput();
        }

        // UI Inputs
        if (InputManager.GetKeyDown(KeyAction.evtShowCharacterMenu))
        {
            OnShowAdvancedStatsClick?.Invoke(true);
        }
        else if (InputManager.GetKeyUp(KeyAction.evtShowCharacterMenu))
        {
            OnShowAdvancedStatsClick?.Invoke(false);
        }
    }

    private void HandleTargetSelection()
    {
        Actor hoveredActor = CameraController.mouseRayCastData.hoveredActor;
        bool isHoldingClick = InputManager.GetKey(KeyAction.evtPlayerSelectClick);
        bool hasMovement = HasMovementInput();

        // Holding the click over ground or over a non-hostile actor keeps the target already
        // locked.
        if (isHoldingClick)
        {
            // Only allow locking onto actors (Enemies/Monsters) via the select click,
            // preventing accidental lock-on from hovering over the map.
            if (hoveredActor != null && (hoveredActor.CompareTag("Enemies") || hoveredActor.CompareTag("Monsters")))
            {
                _lockedTarget = hoveredActor;
            }
            // else: Keep existing target
        }
        else if (hasMovement)
        {
            // Break lock if we aren't in the middle of firing a projectile
            if (!IsLockedInAttack())
            {
                _lockedTarget = null;
            }
            // If Locked (Casting/Winding up), we KEEP the tag and move freely.
        }
    }

    private bool IsLockedInAttack()
    {
        // With no champion there is no attack to protect, so the lock may break.
        if (_championController == null) return false;

        AttackHandler ah = _championController.AttackHandler;
        if (ah != null && ah.IsAttacking())
        {
            float current = ah.GetCurrentAttackTime();
            float limit = _championController.GetWindUpTime();
            // Example: a 0.3 s wind-up plus the default 0.05 s buffer keeps the lock for the first
            // 0.35 s of an attack.
            return current < (limit + _windUpSafetyBuffer);
        }
        return false;
    }

    private void HandleAutoAttackBehavior()
    {
        if (_lockedTarget == null) return;

        // 1. Check Range
        float distSqrd = (_lockedTarget.transform.position - _championController.transform.position).sqrMagnitude;
        // Squared comparison: with a range of 5, the target counts as in range up to a squared
        // distance of 25. No target radius is added, unlike StateAttacking's chase distance.
        float rangeLimit = _championController.GetGameplayAttackRange(); 
        bool inRange = distSqrd <= (rangeLimit * rangeLimit);

        // 2. Check Wind Up State
        AttackHandler ah = _championController.AttackHandler;
        if (ah != null && ah.IsAttacking())
        {
            float current = ah.GetCurrentAttackTime();
            float windUpTime = _championController.GetWindUpTime();
            
            // Check if we are within the "Projectile Release" window
            if (current < (windUpTime + _windUpSafetyBuffer))
            {
                // "Hold Ground" during critical window
                _championController.ToStopMovement(false); 
                // The champion keeps turning toward the target on each frame of this window.
                _championController.LookAt(_lockedTarget.transform.position);
                return; // STOP here.
            }
        }

        if (inRange)
        {
            // Throttle logic: Only attack if enough time has passed since last dispatch
            // OR if we are already stopped.
            bool isMoving = HasMovementInput();
            // The throttle applies only while a movement key is held. With the default 0.56 s and
            // a dispatch at 10.0 s, the next moving attack may go out at 10.56 s, while a standing
            // champion attacks whenever the cooldown allows.
            bool throttleOk = !isMoving || (Time.time - _lastAttackDispatchTime >= _movingAttackInterval);

            // Movement is stopped before the attack is ordered, and the dispatch time is recorded
            // only when an attack is actually sent.
            if (_championController.GetCanAttack() && !ah.AttackOnCooldown() && throttleOk)
            {
                _championController.ToStopMovement(false);
                _championController.ToAttack(_lockedTarget);
                _idleCounter?.AddSeconds(true);
                _lastAttackDispatchTime = Time.time;
                return;
            }
        }
        else if (!HasMovementInput())
        {
            // CHASING MODE: chase only if idle
            _championController.ToAttack(_lockedTarget);
            return;
        }

        // Handover to standard movement logic
        HandleMovementInput();
    }

    private bool IsTargetValid(Actor target)
    {
        // A target counts as gone when it is null, dead, or inactive in the hierarchy.
        return target != null && target.GetState() != ActorStates.Dead && target.gameObject.activeInHierarchy;
    }

    private bool HasMovementInput()
    {
        return InputManager.GetKey(KeyAction.evtMoveForward) ||
               InputManager.GetKey(KeyAction.evtMoveBackward) ||
               InputManager.GetKey(KeyAction.evtMoveLeft) ||
               InputManager.GetKey(KeyAction.evtMoveRight);
    }

    /// <summary>
    /// True only on the frame a key goes down, so the idle counter sees true once per press and
    /// false while the key is held.
    /// </summary>
    private bool AnyMovementKeyJustPressed()
    {
        return InputManager.GetKeyDown(KeyAction.evtMoveForward) ||
               InputManager.GetKeyDown(KeyAction.evtMoveBackward) ||
               InputManager.GetKeyDown(KeyAction.evtMoveLeft) ||
               InputManager.GetKeyDown(KeyAction.evtMoveRight);
    }

    private void HandleMovementInput()
    {
        Vector3 direction = Vector3.zero;

        // Opposite keys cancel out: forward plus back sums to zero and counts as no input.
        if (InputManager.GetKey(KeyAction.evtMoveForward)) direction += Vector3.forward;
        if (InputManager.GetKey(KeyAction.evtMoveBackward)) direction += Vector3.back;
        if (InputManager.GetKey(KeyAction.evtMoveLeft)) direction += Vector3.left;
        if (InputManager.GetKey(KeyAction.evtMoveRight)) direction += Vector3.right;

        if (direction != Vector3.zero)
        {
            // The rotated layout turns the input 45 degrees around the vertical axis, so forward
            // points along a world diagonal.
            if (PlayerDB.userData.settings.UseRotatedWASD)
                direction = Quaternion.Euler(0, 45, 0) * direction;

            // Normalizing keeps diagonals at unit length: forward plus right has a length of about
            // 1.41 before and 1 after.
            direction.Normalize();
            MoveInDirection(direction);
            
            _idleCounter?.AddSeconds(AnyMovementKeyJustPressed());
        }
        else
        {
            // Releasing all keys stops only a Walking champion, leaving chasing and other movement
            // states running.
            if (_championController.GetMovementState() == ActorMovementStates.Walking)
            {
                _championController.ToStopMovement(false);
            }
        }
    }

    private void MoveInDirection(Vector3 direction)
    {
        // Safety check
        if (_championController == null)
        {
            Debug.LogError("[PlayerWASDInputController] ChampionController is null!");
            return;
        }

        // Create a target point in the move direction
        UnityEngine.AI.NavMeshHit hit;
        // Samples the navmesh within 3 units of a point 2 units ahead; when nothing is found, the
        // walking target is left unchanged.
        if (UnityEngine.AI.NavMesh.SamplePosition(_championController.transform.position + direction * MOVEMENT_OFFSET, out hit, 3f, UnityEngine.AI.NavMesh.AllAreas))
        {
             _championController.UpdateWalkingTarget(hit.position);
        }
    }

    public override void OnInputDisabled()
    {
        // Releases the character menu when input is switched off, so listeners stop showing it.
        OnShowAdvancedStatsClick?.Invoke(false);
    }

    public override void OnInputEnabled()
    {
    }
}
