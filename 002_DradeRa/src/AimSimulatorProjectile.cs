/*
 * Moves a 2D projectile in a straight line and destroys it when it nears the screen edge,
 * reporting the exit as a disappeared-minion failure to its target solver. It also destroys itself
 * when the training ends.
 */
using UnityEngine;
using UnityEngine.UI;
public class AimSimulatorProjectile : MonoBehaviour
{
    [SerializeField]
    public Image _background;

    private Rigidbody2D _rigidBody;

    private CircleCollider2D _collider;

    private Vector2 _screenBounds;

    private Vector2 _shootSize;

    private ITargetSolver _targetSolver;
    public ITargetSolver TargetSolver => _targetSolver;
    public TargetColors TargetColor;
    private void Awake()
    {
        _rigidBody = GetComponent<Rigidbody2D>();
        _collider = GetComponent<CircleCollider2D>();
        // Top-right screen corner in world units. The bounds check mirrors this corner, treating
        // the visible area as centered on the world origin.
        _screenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1f));
        // Half the background's scale, used as a margin so the projectile is removed before it
        // crosses the edge.
        _shootSize = _background.rectTransform.localScale / 2f;
    }

    public void InitializeShoot(Vector3 direction, Color color, float size, float speed, ITargetSolver targetSolver)
    {
        // Normalizing makes speed mean units per second: direction 3,4 with speed 5 gives velocity
        // 3,4.
        SetParameters(size, direction.normalized, speed);
        _background.color = color;
        _targetSolver = targetSolver;
        // Subscribes to the static end event. ToDestroy unsubscribes, so the event keeps no
        // reference to a destroyed object.
        TrainingParent.OnTrainingEnd += ToDestroy;
    }

    private void LateUpdate()
    {
        HandleScreenBounds();
    }

    private void HandleScreenBounds()
    {
        if (transform.position.x >= _screenBounds.x - _shootSize.x
            || transform.position.x <= -_screenBounds.x + _shootSize.x
            || transform.position.y >= _screenBounds.y - _shootSize.y
            || transform.position.y <= -_screenBounds.y + _shootSize.y)
        {
            _targetSolver.AddFailure(ETargetTypes.Minion, EFailureType.Disappear);
            ToDestroy();
        }
    }

    public void ToDestroy()
    {
        TrainingParent.OnTrainingEnd -= ToDestroy;
        Destroy(gameObject);
    }

    private void SetParameters(float size, Vector3 direction, float speed)
    {
        transform.localScale = new Vector3(size, size, size);
        SetVelocity(direction, speed);
    }

    public void SetVelocity(Vector3 direction, float speed)
    {
        _rigidBody.velocity = direction * speed;
    }
}
