/*
 * Visual homing arrow: Launch sets target and speed, Update moves it toward the target's current
 * position, or the last known one once the target is gone, turning to face it. On arrival within
 * 0.5 units, or after 3 seconds, it destroys its listed objects, stops its trails and destroys
 * itself after the fade duration.
 */
using UnityEngine;

public class FlurryArrow : MonoBehaviour
{
    private const float ARRIVAL_DISTANCE = 0.5f;
    private const float MAX_LIFETIME = 3f;
    private const float DEFAULT_FADE_DURATION = 1.5f;

    [Tooltip("Removed as soon as the arrow arrives, like the arrow mesh of the regular attack.")]
    [SerializeField] private GameObject[] _objectsToDestroy;
    [Tooltip("Stopped on arrival and left alive for the fade duration, so trails do not vanish at once.")]
    [SerializeField] private ParticleSystem[] _particlesToStop;
    [SerializeField] private float _fadeDuration = DEFAULT_FADE_DURATION;

    private Transform _target;
    private Vector3 _lastKnownPosition;
    private float _speed;
    private float _elapsedTime;
    private bool _arrived = false;

    public void Launch(Transform target, float speed)
    {
        _target = target;
        //Convert to units
        _speed = EasingUtil.EspaceLolToUni(speed);
        // Without a target the arrow aims at its own spot and arrives on the first Update.
        _lastKnownPosition = target ? target.position : transform.position;
        FaceTowards(_lastKnownPosition);
    }

    private void Update()
    {
        if (_arrived)
            return;

        _elapsedTime += Time.deltaTime;
        if (_target)
            _lastKnownPosition = _target.position;

        FaceTowards(_lastKnownPosition);
        transform.position = Vector3.MoveTowards(transform.position, _lastKnownPosition, _speed * Time.deltaTime);

        // Compares squared distances to avoid a square root.
        bool arrived = (transform.position - _lastKnownPosition).sqrMagnitude <= ARRIVAL_DISTANCE * ARRIVAL_DISTANCE;
        if (arrived || _elapsedTime >= MAX_LIFETIME)
            Arrive();
    }

    private void FaceTowards(Vector3 position)
    {
        Vector3 direction = position - transform.position;
        // Skips turning when already at the point, since a zero vector has no direction.
        if (direction.sqrMagnitude > 0f)
            transform.forward = direction.normalized;
    }

    private void Arrive()
    {
        // Stops Update from moving the arrow during the fade.
        _arrived = true;

        foreach (GameObject go in _objectsToDestroy)
            Destroy(go);

        foreach (ParticleSystem ps in _particlesToStop)
            ps.Stop();

        Destroy(gameObject, _fadeDuration);
    }
}
