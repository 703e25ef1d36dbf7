using UnityEngine;

/// <summary>
/// A purely visual bullet: it waits at the caster's gun until its delay is over, then flies at its
/// target and fades out on arrival. It hits nothing.
/// </summary>
public class VisualBullet : MonoBehaviour
{
    /// <summary>
    /// How long the bullet lingers after reaching its target before it is destroyed.
    /// </summary>
    [SerializeField] private float _fadeDuration = 0.3f;

    /// <summary>
    /// What the bullet looks like, kept apart from its root: it stays hidden while the root follows the
    /// caster's gun and is shown once the bullet fires.
    /// </summary>
    [SerializeField, Tooltip("Author it inactive: it is only shown once the bullet's delay is over, so trails and particles start at the gun.")]
    private GameObject _visuals;

    /// <summary>
    /// Closer than this counts as arrived, so the bullet never hovers short of its target.
    /// </summary>
    private const float MIN_CONTACT_DISTANCE = 0.5f;

    private enum BulletState { Waiting, Travelling, Fading }

    private BulletState _state;

    private Transform _pivot;
    private Transform _targetTransform;
    private Vector3 _lastPivotPosition;
    private Vector3 _lastKnownTargetPosition;
    private float _speed;
    private float _delay;

    /// <summary>
    /// Starts the bullet at the caster's gun and, once its delay is over, flies it at the target.
    /// While waiting, the bullet follows the gun for as long as it exists.
    /// </summary>
    public void Launch(Transform pivot, Vector3 fallbackPosition, Actor target, float lolSpeed, float lateralOffset, float delay)
    {
        _pivot = pivot;
        // Without a pivot the fallback position is used and kept for the whole wait.
        _lastPivotPosition = pivot ? pivot.position : fallbackPosition;
        _targetTransform = target ? target.GetBodyTransform() : null;
        // With no target, the target position starts at the gun, so the bullet reaches it on its
        // first travel frame.
        _lastKnownTargetPosition = _targetTransform ? _targetTransform.position : _lastPivotPosition;
        _speed = EasingUtil.EspaceLolToUni(lolSpeed);
        _delay = delay;

        _visuals.SetActive(false);
        // The offset adds to the visuals' authored local position, so calling Launch twice would
        // apply it twice.
        _visuals.transform.localPosition += Vector3.right * lateralOffset;
        // The bullet is placed and aimed before any wait, so it never shows at its spawn position.
        FollowPivot();

        // A delay of zero or less fires right away, without waiting a frame.
        if (_delay <= 0)
        {
            Fire();
        }
    }

    private void Update()
    {
        switch (_state)
        {
            case BulletState.Waiting:
                WaitForDelay();
                break;
            case BulletState.Travelling:
                Travel();
                break;
        }
    }

    private void WaitForDelay()
    {
        FollowPivot();
        _delay -= Time.deltaTime;
        if (_delay <= 0)
        {
            Fire();
        }
    }

    private void Fire()
    {
        _state = BulletState.Travelling;
        _visuals.SetActive(true);
    }

    private void FollowPivot()
    {
        if (_pivot)
        {
            _lastPivotPosition = _pivot.position;
        }

        transform.position = _lastPivotPosition;
        // Aiming is skipped while the target sits on the bullet, so forward is never set from a
        // zero vector.
        FaceTowards(GetTargetPosition() - transform.position);
    }

    private void Travel()
    {
        var toTarget = GetTargetPosition() - transform.position;
        var step = _speed * Time.deltaTime;

        // The arrival distance grows with the step, so a fast bullet cannot overshoot and bounce
        // about its target. Example: speed 30 at 0.05 s is a 1.5 step, so anything within 1.5
        // counts as arrived.
        if (toTarget.sqrMagnitude <= Mathf.Max(step, MIN_CONTACT_DISTANCE) * Mathf.Max(step, MIN_CONTACT_DISTANCE))
        {
            Arrive();
            return;
        }

        var direction = toTarget.normalized;
        transform.forward = direction;
        transform.position += direction * step;
    }

    /// <summary>
    /// The last position the target had while it still existed: a destroyed target keeps its last position.
    /// </summary>
    private Vector3 GetTargetPosition()
    {
        if (_targetTransform)
        {
            _lastKnownTargetPosition = _targetTransform.position;
        }

        return _lastKnownTargetPosition;
    }

    private void FaceTowards(Vector3 direction)
    {
        if (direction.sqrMagnitude > Mathf.Epsilon)
        {
            transform.forward = direction.normalized;
        }
    }

    private void Arrive()
    {
        // Fading has no branch in Update, so the bullet stays where it is until it is destroyed.
        _state = BulletState.Fading;

        // Local-space particles are cleared; world-space ones stop emitting and play out during the fade.
        foreach (var particleSystem in GetComponentsInChildren<ParticleSystem>())
        {
            particleSystem.Stop(false, particleSystem.main.simulationSpace == ParticleSystemSimulationSpace.Local
                ? ParticleSystemStopBehavior.StopEmittingAndClear
                : ParticleSystemStopBehavior.StopEmitting);
        }

        // Trails stop emitting and fade out.
        foreach (var trail in GetComponentsInChildren<TrailRenderer>())
        {
            trail.emitting = false;
        }

        // Children with a longer lifetime than the fade duration are cut off when the root is
        // destroyed.
        Destroy(gameObject, _fadeDuration);
    }
}
