/*
 * Moves a UI bubble toward a fixed point and returns it to where it started. BubbleToCenter puts
 * the bubble under the given canvas and aims it at local point (0,20,0). Each Update then moves it
 * at _speed until it is within 196.5 units of that point, and Stop puts it back under its starting
 * parent at local zero. SetParameter supplies the speed, the label and the KeyAction that
 * GetKeyAction returns.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComplexBubble : MonoBehaviour
{
    public ComplexReactionManager complexReactionManager;

    private readonly Vector3 _centerPosition = new Vector3(0, 20, 0);
    private KeyAction _keyAction;
    /// <summary>
    /// Captured once in Awake, so Stop returns the bubble to whatever parent it had at startup.
    /// </summary>
    private Transform _origin;
    private Vector3 _direction;
    public Text text;

    public const float MAX_DISTANCE = 315 / 2f;
    private float _speed;
    private float _time;
    public bool _isMovingToCenter;
    private float _distance;

    void Awake()
    {
        _origin = transform.parent;
    }

    void Update()
    {
        if (_isMovingToCenter) Move();
        else transform.eulerAngles = new Vector3(0, 0, 0);
    }

    public void BubbleToCenter(Transform canvas)
    {
        _distance = 0;
        _time = Time.time;
        _isMovingToCenter = true;
        transform.SetParent(canvas);
        transform.eulerAngles = new Vector3(0, 0, 0);
        // Computed once, after reparenting, from canvas-local coordinates, and never re-aimed
        // during the move.
        _direction = (_centerPosition - transform.localPosition).normalized;
    }

    public float GetTimePercentage()
    {
        return 0;
    }

    public void SetParameter(float speed, string txt, KeyAction keyAction)
    {
        text.text = txt;
        _speed = speed;
        _keyAction = keyAction;
    }

    public KeyAction GetKeyAction()
    {
        return _keyAction;
    }

    public void Stop()
    {
        transform.SetParent(_origin);
        transform.localPosition = new Vector3(0, 0, 0);
        _isMovingToCenter = false;
    }

    private void Move()
    {
        transform.Translate(_speed * Time.deltaTime * _direction);
        _distance += _speed * Time.deltaTime;

        // A bubble launched already within 196.5 units of the center stops after its first moving
        // frame.
        if (Vector3.Distance(transform.localPosition, _centerPosition) < 196.5f)
        {
            Stop();
        }
    }
}
