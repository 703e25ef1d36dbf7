/*
 * Shows a slider that fills from 0 to 1 over a given time and raises start and complete events
 * around the fill. Hide stops a running fill, deactivates the slider and resets its value, and
 * Awake calls it so the bar starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class CastingBar : MonoBehaviour, IUIDurationAnimatable
{
    [SerializeField]
    private Slider castingSlider;

    private Coroutine _currentCoroutine;
    
    public event Delegates.VoidVoidDelegate OnAnimationStart;
    public event Delegates.VoidVoidDelegate OnAnimationComplete;

    private void Awake()
    {
        Hide();
    }

    public void Play(float duration)
    {
        _currentCoroutine = StartCoroutine(PlayCoroutine(duration));
    }

    private System.Collections.IEnumerator PlayCoroutine(float duration)
    {
        OnAnimationStart?.Invoke();
        
        castingSlider.gameObject.SetActive(true);
        castingSlider.value = 0;

        float time = 0;
        while (time < duration)
        {
            yield return null;
            time += Time.deltaTime;
            // Clamp01 caps the last frame's overshoot: with a 1 s duration and time reaching 1.02,
            // the value is 1.
            castingSlider.value = Mathf.Clamp01(time / duration);
        }
        
        castingSlider.gameObject.SetActive(false);
        
        OnAnimationComplete?.Invoke();
    }

    public void Show()
    {
        castingSlider.gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (_currentCoroutine != null)
        {
            // Stopping the coroutine here means OnAnimationComplete is not raised for a fill that
            // was cut short.
            StopCoroutine(_currentCoroutine);
        }

        castingSlider.gameObject.SetActive(false);
        castingSlider.value = 0;
    }

    public bool IsVisible()
    {
        return castingSlider.gameObject.activeSelf;
    }
}
