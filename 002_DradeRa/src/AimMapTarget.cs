/*
 * A spawned aim target that shows its key or click prompt, fades out near the end of its life and,
 * unless it is a click target, bounces inside the screen. InitializeTarget must follow Awake: it
 * sets the type, lifetime, fade threshold and rigidbody mode before the base class's Update runs
 * its logic. LateUpdate then keeps moving targets on screen by reflecting their velocity at each
 * edge and clamping their position.
 */
using TMPro;
using UnityEngine;

public class AimMapTarget : BaseClickTarget
{
    [SerializeField]
    private CanvasGroup _canvasGroup;
    private Rigidbody2D _rigidBody;
    [SerializeField]
    private UnityEngine.UI.Image _background;
    [SerializeField]
    private TMP_Text _text;

    [HideInInspector]
    public KeyAction keyAction;

    private AimMapWarmUpManager _aimMapWarmUpManager;
    private float _lifeThreshold;
    private Vector2 _screenBounds;
    private Vector2 _targetSize;
    private Vector2 _targetPos;
    private float alpha = 1.0f;
    private bool _clampPosition;

    private void Awake()
    {
        _rigidBody = GetComponent<Rigidbody2D>();
        // The world-space top-right corner of the screen. Later code treats its negation as the
        // bottom-left corner, so the bounds assume the camera is centred on the world origin.
        _screenBounds = Camera.main.ScreenToWorldPoint(
            new Vector3(Screen.width, Screen.height, 1));

        // Half the background's scale, used as the target's half-size so that its edge, not its
        // centre, meets the screen border.
        _targetSize = _background.rectTransform.localScale / 2;
    }

    public void InitializeTarget(AimMapWarmUpManager newManager, Color color, KeyAction key, float newLifetime)
    {
        _targetType = (key == KeyAction.evtPlayerMoveClick) ? ETargetTypes.Click : ETargetTypes.Key;
        base.InitializeTarget(newManager, newLifetime, key);

        _aimMapWarmUpManager = newManager;
        _lifetime = newLifetime;
        // Fading starts in the last 20% of the lifetime, for example at 1 s left for a 5 s
        // lifetime.
        _lifeThreshold = 20 * _lifetime / 100;
        keyAction = key;

        // Click targets become static bodies so they stay put. LateUpdate also skips bounds
        // handling for them.
        if (keyAction == KeyAction.evtPlayerMoveClick) _rigidBody.bodyType = RigidbodyType2D.Static;
        _text.text = KeyMapHelperUI.GetKeyAvailableActionUI(keyAction, true, true);
        _background.color = color;

    }

    protected override void Update()
    {
        base.Update();

        if (_lifetime <= _lifeThreshold)
        {
            // Alpha falls by 1/_lifeThreshold per second, so it goes from 1 to 0 over
            // _lifeThreshold seconds of frame time.
            alpha -= (1.0f / _lifeThreshold) * Time.deltaTime;
            _canvasGroup.alpha = alpha;
        }
    }

    private void LateUpdate()
    {
        if (keyAction == KeyAction.evtPlayerMoveClick) return;

        _targetPos = new Vector2(transform.position.x, transform.position.y);
        HandleScreenBounds();    
    }

    /// <summary>
    /// Only the first edge found in x-right, x-left, y-top, y-bottom order is reflected in a frame,
    /// so at a corner the second axis is handled on a later frame. The clamp runs on both axes
    /// every time.
    /// </summary>
    private void HandleScreenBounds()
    {
        _clampPosition = false;

        if (_targetPos.x >= (_screenBounds.x - _targetSize.x))
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(-1, 0, 0));
            _clampPosition = true;
        }
        else if (_targetPos.x <= (-_screenBounds.x + _targetSize.x))
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(1, 0, 0));
            _clampPosition = true;
        }
        else if (_targetPos.y >= (_screenBounds.y - _targetSize.y))
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(0, -1, 0));
            _clampPosition = true;
        }
        else if (_targetPos.y <= (-_screenBounds.y + _targetSize.y))
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(0, 1, 0));
            _clampPosition = true;
        }

        if (_clampPosition)
        {
            // The extra 0.01 puts the target strictly inside the limits, so the same edge test
            // does not fire again next frame and flip the velocity back.
            _targetPos.x = Mathf.Clamp(_targetPos.x, (-_screenBounds.x + _targetSize.x + 0.01f), (_screenBounds.x - _targetSize.x - 0.01f));
            _targetPos.y = Mathf.Clamp(_targetPos.y, (-_screenBounds.y + _targetSize.y + 0.01f), (_screenBounds.y - _targetSize.y - 0.01f));

            transform.position = new Vector3(_targetPos.x, _targetPos.y, transform.position.z);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!collision.rigidbody) return;

        // The normal runs from the other object toward this target and is normalized before
        // reflecting, and the pushed body receives 20 times the reflected relative velocity as
        // force.
        Vector3 direction = transform.position - collision.gameObject.transform.position;
        Vector3 reflection = Vector3.Reflect(collision.relativeVelocity, direction.normalized);
        collision.rigidbody.AddForce(reflection * 20);
    }


    public void SetVelocity(Vector2 direction, float speed)
    {
        // The direction is used unnormalized, so its length scales the resulting speed.
        _rigidBody.velocity = direction * speed;
    }
}
