/*
 * Repeatedly turns the object by a fixed angle around an axis, relative to a rest pose, with
 * optional pauses before and after each turn and an easing curve. Awake caches the rest pose.
 * Enabling starts the loop coroutine when playOnEnable is set, and disabling stops it and puts the
 * rest pose back.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class SpinningItem : MonoBehaviour
{
    public Vector3 axis = Vector3.forward;
    public float anglePerCycle = 360f;

    [Header("Timing")]
    [Min(0.01f)] public float rotationDuration = 0.9f;
    [Min(0f)] public float pauseBefore = 0.5f;
    [Min(0f)] public float pauseAfter;
    public bool useUnscaledTime = true;
    public AnimationCurve customCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

    [Header("Loop / Control")]
    [Tooltip("If enabled, it caches the initial rotation on Awake and uses it as the loop 'rest' pose.")]
    public bool useInitialRotationAsRestPose = true;
    [Tooltip("If anglePerCycle is NOT a multiple of 360, snap back to the rest pose before pausing.")]
    public bool snapBackToRestBeforePause = true;
    public bool playOnEnable = true;

    Coroutine _loop;
    Quaternion _initialRotation;

    void Awake()
    {
        CacheRestPose();
    }

    void OnEnable()
    {
        if (playOnEnable) Play();
    }

    void OnDisable()
    {
        Stop();
    }

    void CacheRestPose()
    {
        _initialRotation = transform.rotation;
    }

    public void Play()
    {
        Stop();
        if (!useInitialRotationAsRestPose)
            CacheRestPose();

        _loop = StartCoroutine(Loop());
    }

    public void Stop()
    {
        if (_loop != null)
        {
            StopCoroutine(_loop);
            _loop = null;
        }
        ApplyRestPose();
    }

    IEnumerator Loop()
    {
        // A near-zero axis gives no usable direction, so forward is used instead.
        Vector3 normalizedAxis = axis.sqrMagnitude > 0.0001f ? axis.normalized : Vector3.forward;

        while (true)
        {
            ApplyRestPose();
            if (pauseBefore > 0f) yield return Wait(pauseBefore);

            float duration = Mathf.Max(0.01f, rotationDuration);
            float t = 0f;

            while (t < duration)
            {
                t += Dt();
                float nTime = Mathf.Clamp01(t / duration);
                float curveT = customCurve.Evaluate(nTime);
                // LerpUnclamped lets curve values above 1 or below 0 overshoot the angle. For
                // example, with 90 degrees, a 0.9 s duration and a linear curve, t = 0.45 gives 45
                // degrees.
                float angle = Mathf.LerpUnclamped(0f, anglePerCycle, curveT);

                ApplyRotation(normalizedAxis, angle);
                yield return null;
            }

            // Forces the full angle even when the curve does not end at 1.
            ApplyRotation(normalizedAxis, anglePerCycle);

            if (snapBackToRestBeforePause && !IsMultipleOf360(anglePerCycle))
                ApplyRestPose();

            if (pauseAfter > 0f) yield return Wait(pauseAfter);
        }
    }

    void ApplyRotation(Vector3 normalizedAxis, float angleDegrees)
    {
        Quaternion start = _initialRotation;
        // Multiplying on the right applies the turn around the axis in the rest pose's local
        // space.
        transform.rotation = start * Quaternion.AngleAxis(angleDegrees, normalizedAxis);
    }

    void ApplyRestPose() => transform.rotation = _initialRotation;

    float Dt() => useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

    object Wait(float seconds) =>
        useUnscaledTime
            ? new WaitForSecondsRealtime(seconds)
            : new WaitForSeconds(seconds);

    static bool IsMultipleOf360(float degrees)
    {
        float mod = Mathf.Abs(Mathf.Repeat(degrees, 360f));
        // Repeat maps into [0, 360), so 720 and -360 give 0 and 359.9995 falls within tolerance of
        // 360; 90 gives 90 and does not count as a multiple.
        return mod < 0.001f || Mathf.Abs(mod - 360f) < 0.001f;
    }
}
