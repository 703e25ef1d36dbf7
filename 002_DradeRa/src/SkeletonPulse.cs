/*
 * Pulses a CanvasGroup's alpha between _minAlpha and 1 on a cosine wave, restarting the wave each
 * time the object is enabled.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class SkeletonPulse : MonoBehaviour
{
    [SerializeField] private float _period = 1.4f;
    [Range(0.0f, 1.0f)]
    [SerializeField] private float _minAlpha = 0.35f;

    private CanvasGroup _group;

    private float _startTime;

    /// <summary>
    /// Shifts the wave in seconds so that several pulsing objects can be set out of phase.
    /// </summary>
    public float Delay { get; set; }

    private void Awake()
    {
        _group = GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        _startTime = Time.unscaledTime;
    }

    void Update()
    {
        // Counts periods since enable using unscaled time, so the pulse keeps running while
        // timeScale is 0.
        var x = ((Time.unscaledTime - _startTime - Delay) / _period);
        
        // Alpha starts at _minAlpha and peaks at 1 half a period later, e.g. 0.7 s with the
        // default 1.4 s period.
        _group.alpha = Mathf.Lerp(_minAlpha, 1f, 0.5f - 0.5f * Mathf.Cos(x * 2 * Mathf.PI));
    }
}
