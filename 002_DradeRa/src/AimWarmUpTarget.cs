/*
 * Runs a 2D click target that drifts in a random direction, bounces off the edges of the visible
 * camera area and fades out near the end of its lifetime. Initialize needs the Rigidbody2D cached
 * in Awake, so it must run after Awake. It picks one key action at random, sets the velocity,
 * derives the fade threshold from the base lifetime and labels the text. Update fades the target,
 * LateUpdate reflects and clamps it at the screen edges, and collisions push other bodies away.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AimWarmUpTarget : BaseClickTarget
{
    [HideInInspector]
    public float _create;
    public bool clicked;

    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private TMP_Text _text;
    private Rigidbody2D _rigidBody;
    private float _lifeThreshold;
    private float _alpha = 1;
    private Vector2 _screenBounds;
    private Vector2 _targetSize;
    private Vector2 _targetPos;
    private bool _clampPosition;

    private void Awake()
    {
        _rigidBody = gameObject.GetComponent<Rigidbody2D>();
        // Top-right corner of the screen in world space. HandleScreenBounds negates these values
        // for the left and bottom edges, so the visible area is treated as symmetric about the
        // world origin.
        _screenBounds = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1));
        // Half the background's scale serves as the target's half-size, so the bounds test keeps
        // its edge, not its centre, inside the screen.
        _targetSize = _background.rectTransform.localScale / 2f;
    }

    public void Initialize(ITargetSolver targetSolver, float newLifeTime, float newSpeed, KeyAction[] key)
    {
        base.InitializeTarget(targetSolver, newLifeTime, key[Random.Range(0, key.Length)]);
        var direction = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        SetVelocity(direction, newSpeed);
        // Fading begins once _lifetime is at or below 20 percent of the value given here; for
        // example, a lifetime of 5 gives a threshold of 1.
        _lifeThreshold = 20 * _lifetime / 100;

        // Targets for the move-click action become Static, so they stay in place despite the
        // velocity just set.
        if (_interactKeyAction is KeyAction.evtPlayerMoveClick)
            _rigidBody.bodyType = RigidbodyType2D.Static;

        _text.text = KeyMapHelperUI.GetKeyAvailableActionUI(_interactKeyAction);
    }

    protected override void Update()
    {
        base.Update();

        _create += Time.deltaTime;

        if (_lifetime <= _lifeThreshold)
        {
            // Alpha falls by 1/threshold per second, reaching zero over threshold seconds; with a
            // threshold of 1, it loses 1 each second.
            _alpha -= 1 / _lifeThreshold * Time.deltaTime;
            _canvasGroup.alpha = _alpha;
        }
    }

    private void LateUpdate()
    {
        // Targets with no key action skip edge handling.
        if (_interactKeyAction != KeyAction.none)
        {
            _targetPos = new Vector2(transform.position.x, transform.position.y);
            HandleScreenBounds();
        }
    }

    private void HandleScreenBounds()
    {
        _clampPosition = false;
        // Edges are checked in the order right, left, top, bottom, and only the first match
        // reflects this frame. In a corner, the other axis is reflected on a later frame if it
        // still crosses.
        if(_targetPos.x >= _screenBounds.x - _targetSize.x)
        {
            // Reflecting about the inward normal flips only the x component; for example, (3, 2)
            // becomes (-3, 2).
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(-1, 0, 0));
            _clampPosition = true;
        }
        else if (_targetPos.x <= -_screenBounds.x + _targetSize.x)
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(1, 0, 0));
            _clampPosition = true;
        }
        else if (_targetPos.y >= _screenBounds.y - _targetSize.y)
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(0, -1, 0));
            _clampPosition = true;
        }
        else if (_targetPos.y <= -_screenBounds.y + _targetSize.y)
        {
            _rigidBody.velocity = Vector3.Reflect(_rigidBody.velocity, new Vector3(0, 1, 0));
            _clampPosition = true;
        }

        if (_clampPosition)
        {
            // The target is clamped 0.01 inside the edge so the next frame does not find it on the
            // boundary and reflect its velocity back outward.
            _targetPos.x = Mathf.Clamp(_targetPos.x, -_screenBounds.x + _targetSize.x + 0.01f, _screenBounds.x - _targetSize.x - 0.01f);
            _targetPos.y = Mathf.Clamp(_targetPos.y, -_screenBounds.y + _targetSize.y + 0.01f, _screenBounds.y - _targetSize.y - 0.01f);
            transform.position = new Vector3(_targetPos.x, _targetPos.y, transform.position.z);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only colliders that have a rigidbody receive a push.
        if (!collision.rigidbody)
            return;

        var contact = transform.position - collision.gameObject.transform.position;
        // Reflects the other body's relative velocity about the direction from that body to this
        // target, then applies 20 times the result as force to the other body.
        var r_f = Vector3.Reflect(collision.relativeVelocity, contact.normalized);
        collision.rigidbody.AddForce(r_f * 20);
    }

    public void SetVelocity(Vector2 direction, float speed)
    {
        _rigidBody.velocity = direction * speed;
    }
}
