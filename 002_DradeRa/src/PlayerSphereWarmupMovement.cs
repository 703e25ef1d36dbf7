/*
 * Click-to-move for the player sphere. A held or fresh move click sets a destination at the
 * cursor, and each frame the sphere moves toward it at the configured speed unless an attack is
 * running. When PlayerSphereWarmupAttack has a target, that target's position overrides the
 * destination, so the sphere chases it until the attack component resets movement.
 */
using UnityEngine;

public class PlayerSphereWarmupMovement : MonoBehaviour
{
    /// <summary>
    /// Minimum number of seconds between destination updates from the move key.
    /// </summary>
    private const float INPUT_DELAY = 0.15f;

    [SerializeField] private MousePrecisionHit mouseHitPrefab;

    private float continousMoveTimer;
    private Vector3 destination;
    private FloatLogaritmic _speed;
    private PlayerSphereWarmupAttack _playerAttack;

    private bool _canHandleInput = true;

    public void Initialize(FloatLogaritmic speed)
    {
        _speed = speed;
    }

    private void Start()
    {
        destination = transform.position;
        if (TryGetComponent(out PlayerSphereWarmupAttack playerSphereWarmupAttack))
        {
            _playerAttack = playerSphereWarmupAttack;
        }
    }

    void Update()
    {
        if (!IsInputEnabled())
        {
            return;
        }

        continousMoveTimer += Time.deltaTime;

        if (InputManager.GetKeyDown(KeyAction.evtPlayerStopPosition))
        {
            ResetMove();
            return;
        }

        // Movement is skipped only while an enabled attack component reports an attack in
        // progress, but destinations are still updated below.
        if (_playerAttack == null || !_playerAttack.enabled || (_playerAttack != null && !_playerAttack.AttackHandler.IsAttacking()))
        {
            Movement();
        }

        SetDestinationMovement();
    }

    private bool IsTryingToMove()
    {
        // Because GetKey is combined with the timer, holding the move key re-aims every 0.15 s,
        // and a new click within 0.15 s of the last update is ignored.
        return InputManager.GetKey(KeyAction.evtPlayerMoveClick) && continousMoveTimer > INPUT_DELAY ||
            (_playerAttack != null && _playerAttack.AttackAreaActive() && InputManager.GetKeyDown(KeyAction.evtPlayerSelectClick)) ||
            InputManager.IsAnyAttackKeyDown();
    }

    private void Movement()
    {
        if (_playerAttack != null && _playerAttack.enabled && _playerAttack.GetTarget() != null)
        {
            destination = _playerAttack.GetTarget().transform.position;
        }

        if (transform.position != destination)
        {
            transform.position = Vector3.MoveTowards(transform.position, destination, _speed.GetValue() * Time.deltaTime);
        }
    }

    private void SetDestinationMovement()
    {
        if (!IsTryingToMove())
        {
            return;
        }


        CreateMouseClick();
        continousMoveTimer = 0;

        destination = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
        // Keeping the player's own z makes MoveTowards and the != check in Movement work in the 2D
        // plane.
        destination.z = transform.position.z;
    }

    private void CreateMouseClick()
    {
        // Create a mousehit prefab
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
        mousePosition.z = 1f;
        MousePrecisionHit mousePrecHit = Instantiate(mouseHitPrefab, mousePosition, Quaternion.identity);
        mousePrecHit.SetColor(new Color(1, 1, 1));
        mousePrecHit.OnHit(0.3f);
    }

    public void ResetMove()
    {
        continousMoveTimer = 0;
        // Setting the destination to the current position halts movement from the next frame on.
        destination = transform.position;
    }

    public bool IsInputEnabled()
    {
        return _canHandleInput;
    }

    public void DisableInput()
    {
        _canHandleInput = false;
    }

    public void EnableInput()
    {
        _canHandleInput = true;
    }
}
