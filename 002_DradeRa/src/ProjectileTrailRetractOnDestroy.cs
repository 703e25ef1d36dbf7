using System.Collections;
using UnityEngine;

/// <summary>
/// Shortens trail renderers on projectile destruction: each trail stops
/// emitting, its time shrinks to zero over the retract duration, and the
/// renderer is then cleared.
/// </summary>
public class ProjectileTrailRetractOnDestroy : MonoBehaviour
{
    /// <summary>
    /// Each trail's time falls from its value at destruction to 0 over _retractDuration, then the
    /// trail is cleared.
    /// </summary>
    [SerializeField] private float               _retractDuration = 0.15f;
    [SerializeField] private TrailRenderer[]     _trailsToRetract;
    private Projectile _projectile;

    private void Awake()
    {
        _projectile = GetComponent<Projectile>();
        // Runs on OnProjectileDestroyedEvent, which fires before the object is destroyed.
        // Retraction only finishes if the fade delay outlasts _retractDuration.
        _projectile.OnProjectileDestroyedEvent += RetractTrails;
    }

    private void RetractTrails()
    {
        foreach (var trail in _trailsToRetract)
        {
            trail.emitting = false;
            StartCoroutine(RetractTrail(trail));
        }
    }

    private IEnumerator RetractTrail(TrailRenderer trailRenderer)
    {
        float initialTime = trailRenderer.time;
        float elapsedTime = 0f;
        // The last step may overshoot _retractDuration; Lerp clamps the result, so time ends at 0.
        while (elapsedTime < _retractDuration)
        {
            elapsedTime += Time.deltaTime;
            trailRenderer.time = Mathf.Lerp(initialTime, 0f, elapsedTime / _retractDuration);
            yield return null;
        }
        trailRenderer.Clear();
    }
}
