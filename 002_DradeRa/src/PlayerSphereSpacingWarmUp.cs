/*
 * Moves the player sphere toward the last point the mouse asked for. Each frame Update advances a
 * hold timer, then SetDestinationMovement picks a new world target from the cursor when the move
 * input fires, then Movement steps the sphere toward it at the configured speed. Each new target
 * also spawns a white click marker.
 */
using UnityEngine;

public class PlayerSphereSpacingWarmUp : MonoBehaviour
{
    Vector3 destination = Vector3.zero;
    private float _timeMoving = 0;

    [SerializeField]
    private MousePrecisionHit mouseHitPrefab;

    private FloatLogaritmic _speed;

    /// <summary>
    /// One of the two overloads must run before the sphere first has somewhere to go, because
    /// Movement reads _speed. This overload wraps the plain definition value, while the other uses
    /// the progression value as given.
    /// </summary>
    public void Initialize(SpacingWarmUpPlayerDefinition playerDefinition)
    {
        _speed = new FloatLogaritmic(playerDefinition.movementSpeed);
    }

    public void Initialize(SpacingWarmUpPlayerProgressionDefinition playerDefinition)
    {
        _speed = playerDefinition.movementSpeed;
    }

    private void Start()
    {
        destination = transform.position;
    }

    private void Update()
    {
        _timeMoving += Time.deltaTime;
        SetDestinationMovement();
        Movement();
    }

    /// <summary>
    /// True on the press frame, or while the button is held once more than 0.15 s has passed since
    /// the last retarget. At 60 fps a held button retargets about every tenth frame.
    /// </summary>
    private bool IsTryingToMove()
    {
        return (InputManager.GetKey(KeyAction.evtPlayerMoveClick) && _timeMoving > .15f) || InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick);
    }

    private void Movement()
    {
        if (transform.position != destination)
        {
            // MoveTowards stops exactly on the destination without passing it, so the inequality
            // check above ends further motion.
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

        _timeMoving = 0;
        destination = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
        // Keeps the sphere at its current depth, so a new target changes only x and y.
        destination.z = transform.position.z;
    }
    
    private void CreateMouseClick()
    {
        Vector3 position = Camera.main.ScreenToWorldPoint(CursorController.instance.GetMousePosition());
        position.z = 1;
        MousePrecisionHit mousePrecisionHit = Instantiate(mouseHitPrefab, position, Quaternion.identity);
        mousePrecisionHit.SetColor(new Color(1, 1, 1));
        mousePrecisionHit.OnHit(.3f);
        // The hold timer grows every frame and also when a click marker is made, and SetDestinationMovement then
        // resets it to zero.
        _timeMoving += Time.deltaTime;
    }

    /// <summary>
    /// Clears the hold timer and makes the current position the target, so the sphere stops where
    /// it is.
    /// </summary>
    public void ResetMove()
    {
        _timeMoving = 0;
        destination = transform.position;
    }
}
