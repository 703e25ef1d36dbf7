/*
 * Fades a Graphic's alpha using percentages from 0 to 100 and raises start and complete events
 * around each fade. Play starts a free-running fade, while Show jumps to the end value and Hide
 * jumps to zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Handles opacity fade of UI elements
/// </summary>
public class UIFader : MonoBehaviour, IUIDurationAnimatable
{ 
    [SerializeField] private Graphic uiElement;
    [SerializeField] private float startAlpha;
    [SerializeField] private float endAlpha = 100f;
    [SerializeField] private bool hideOnEnd = true;
    
    private Coroutine _fadeCoroutine;

    public event Delegates.VoidVoidDelegate OnAnimationStart;
    public event Delegates.VoidVoidDelegate OnAnimationComplete;

    public void Play(float duration)
    {
        // The routine is not stored in _fadeCoroutine, so StartFade does not stop it and only
        // Hide's StopAllCoroutines does.
        StartCoroutine(FadeRoutine(startAlpha, endAlpha, duration));
    }

    public void Show()
    {
        StartFade(startAlpha, endAlpha, 0);
        // The zero-duration routine has already finished here, so restore the end alpha that hideOnEnd cleared.
        SetOpacity(endAlpha);
    }

    public void Hide()
    {
        StopAllCoroutines();
        SetOpacity(0);
    }

    public bool IsVisible()
    {
        return uiElement != null && uiElement.color.a > 0f;
    }
    
    private void StartFade(float from, float to, float duration)
    {
        if (_fadeCoroutine != null) StopCoroutine(_fadeCoroutine);
        _fadeCoroutine = StartCoroutine(FadeRoutine(from, to, duration));
    }

    private IEnumerator FadeRoutine(float startOpacity, float endOpacity, float duration)
    {
        OnAnimationStart?.Invoke();

        float elapsed = 0f;

        // A zero duration skips the loop and jumps to the end value. Example: a 2 s duration at
        // 0.5 s elapsed gives a quarter of the way from start to end.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float nextOpacity = Mathf.Lerp(startOpacity, endOpacity, elapsed / duration);
            SetOpacity(nextOpacity);
            yield return null;
        }
        
        SetOpacity(endOpacity);

        // With hideOnEnd the element ends invisible, whatever the end value was.
        if (hideOnEnd) SetOpacity(0);

        OnAnimationComplete?.Invoke();
    }

    // Input value should be between 0-100
    private void SetOpacity(float percent)
    {
        if (uiElement != null)
        {
            Color c = uiElement.color;
            // Example: 100 maps to alpha 1 and 50 to alpha 0.5, and values outside 0 to 100 are
            // clamped.
            uiElement.color = new Color(c.r, c.g, c.b, Mathf.Clamp01(percent / 100f));
        }
    }
}
