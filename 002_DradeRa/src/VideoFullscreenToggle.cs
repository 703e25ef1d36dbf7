/*
 * Animates a video container between its laid-out size and position and a padded fit-to-parent
 * view, fading a backdrop behind it. Toggle only sets targets; Update eases the container and
 * backdrop towards them every frame, and leaving fullscreen restores the values captured in Awake.
 */
using UnityEngine;
using UnityEngine.UI;


public class VideoFullscreenToggle : MonoBehaviour
{
    [SerializeField]
    private RectTransform _videoContainer;
    [SerializeField]
    private Button _fullscreenButton;
    [SerializeField]
    private Image _backdrop;

    [SerializeField, Range(0f, 1f)]
    private float _backdropAlpha = 0.7f;
    [SerializeField]
    private float _padding = 40f; // padding between video edges and panel edges

    [SerializeField]
    private float _lerpSpeed = 10f;

    private bool _isFullscreen;
    private Vector3 _originalScale;
    private Vector2 _originalAnchoredPosition;
    private Vector3 _targetScale;
    private Vector2 _targetPosition;
    private float _targetBackdropAlpha;

    private void Awake()
    {
        // Recorded once, so later layout changes to the container are not restored when leaving
        // fullscreen.
        _originalScale = _videoContainer.localScale;
        _originalAnchoredPosition = _videoContainer.anchoredPosition;
        _targetScale = _originalScale;
        _targetPosition = _originalAnchoredPosition;
        _targetBackdropAlpha = 0f;

        if (_backdrop != null)
        {
            Color c = _backdrop.color;
            c.a = 0f;
            _backdrop.color = c;
            _backdrop.gameObject.SetActive(false);
        }

        _fullscreenButton.onClick.AddListener(Toggle);
    }

    private void Update()
    {
        // Each frame closes lerpSpeed × deltaTime of the remaining gap, e.g. 10 × 0.016 s = 16%;
        // once that product reaches 1, Lerp clamps and the value snaps to the target.
        _videoContainer.localScale = Vector3.Lerp(_videoContainer.localScale, _targetScale, _lerpSpeed * Time.deltaTime);
        _videoContainer.anchoredPosition = Vector2.Lerp(_videoContainer.anchoredPosition, _targetPosition, _lerpSpeed * Time.deltaTime);

        if (_backdrop != null && _backdrop.gameObject.activeSelf)
        {
            Color c = _backdrop.color;
            c.a = Mathf.Lerp(c.a, _targetBackdropAlpha, _lerpSpeed * Time.deltaTime);
            _backdrop.color = c;

            // The backdrop is hidden only after fading out while windowed; Toggle switches it on
            // again before it fades in.
            if (!_isFullscreen && c.a < 0.01f)
                _backdrop.gameObject.SetActive(false);
        }
    }

    public void Toggle()
    {
        _isFullscreen = !_isFullscreen;

        if (_isFullscreen)
        {
            // Targets are computed once per toggle, so parent size changes while fullscreen are
            // not followed.
            _targetScale = CalculateFullscreenScale();
            _targetPosition = GetParentCentreInAnchoredSpace();
            _targetBackdropAlpha = _backdropAlpha;

            if (_backdrop != null)
                _backdrop.gameObject.SetActive(true);
        }
        else
        {
            _targetScale = _originalScale;
            _targetPosition = _originalAnchoredPosition;
            _targetBackdropAlpha = 0f;
        }
    }

    private Vector3 CalculateFullscreenScale()
    {
        RectTransform parentRT = _videoContainer.parent as RectTransform;
        Rect parentRect = parentRT.rect;
        Rect videoRect = _videoContainer.rect;

        // A 1920×1080 parent with 40 padding leaves 1840×1000; a 640×360 video gives min(2.875,
        // 2.78) ≈ 2.78, so height limits the fit. The rect size is unscaled, so the factor is
        // absolute rather than relative to the original scale.
        float availW = parentRect.width - _padding * 2f;
        float availH = parentRect.height - _padding * 2f;

        // Fit uniformly (Fit inside) so no cropping occurs
        float scaleFactor = Mathf.Min(availW / videoRect.width, availH / videoRect.height);
        return new Vector3(scaleFactor, scaleFactor, 1f);
    }

    /// <summary>
    /// Returns the parent's visual centre expressed as this RectTransform's
    /// anchoredPosition. This is correct when ANY of the four anchors is not 0.5.
    /// </summary>
    private Vector2 GetParentCentreInAnchoredSpace()
    {
        RectTransform parentRT = _videoContainer.parent as RectTransform;
        Rect parentRect = parentRT.rect;

        // The anchor midpoint mapped into the parent rect is the point anchoredPosition is
        // measured from; with anchors at 0.5 it equals the parent centre and the result is zero,
        // while bottom-left anchors in a centred 1920×1080 parent give (960, 540).
        Vector2 myReferenceCorner = new Vector2(
            Mathf.Lerp(parentRect.xMin, parentRect.xMax, (_videoContainer.anchorMin.x + _videoContainer.anchorMax.x) * 0.5f),
            Mathf.Lerp(parentRect.yMin, parentRect.yMax, (_videoContainer.anchorMin.y + _videoContainer.anchorMax.y) * 0.5f)
        );

        return parentRect.center - myReferenceCorner;
    }
}
