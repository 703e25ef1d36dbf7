/*
 * Flashes a full-screen edge image when damage is taken. Display enables the image and fades it
 * out from the peak alpha set through Alpha. A new Display during a fade restarts it from the
 * peak. Reset stops any fade and hides the image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScreenEdgeDamageFeedbackController : MonoBehaviour
{
    /// <summary>
    /// Scales elapsed time inside the easing argument.
    /// </summary>
    private const float _SPEED = 0.5f;

    private Image _image;
    private float _maxAlpha;
    private Coroutine _displayCoroutine;

    /// <summary>
    /// Peak alpha used by the next Display; a fade already running keeps the value it started with.
    /// </summary>
    public float Alpha { get => _maxAlpha; set => _maxAlpha = value; }

    void Awake()
    {
        _image = GetComponent<Image>();
        _image.enabled = false;
        _maxAlpha = Alpha;
    }


    IEnumerator DisplayCoroutine()
    {
        float _time = 0;
        Color color = _image.color;
        // The first frame always shows the full peak alpha.
        color.a = _maxAlpha;

        var maxAlphaDouble = _maxAlpha * 2;
        
        while (color.a > 0)
        {
            _image.color = color;
            
            yield return null;

            _time += Time.deltaTime;
            // The easing argument falls from 0.5 at the start to 0 after one second, and its
            // result is doubled. The loop ends as soon as the alpha is no longer positive, then
            // the image is hidden.
            color.a = maxAlphaDouble * EasingUtil.CubicEasing((_SPEED - _time * _SPEED));
        }
        _image.enabled = false;
        _displayCoroutine = null;
    }

    public void Display()
    {
        if (_displayCoroutine == null)
        {
            _image.enabled = true;
        }
        else
        {
            // A fade in progress is stopped and replaced, so the new one starts again from the
            // peak.
            StopCoroutine(_displayCoroutine);
        }
        _displayCoroutine = StartCoroutine(DisplayCoroutine());
    }

    public void Reset()
    {
        if (_displayCoroutine != null)
        {
            StopCoroutine(_displayCoroutine);
            _displayCoroutine = null;
        }
        _image.enabled = false;
    }
}
