/*
 * Drives one shared tooltip panel. A TooltipTrigger passes a screen position and a
 * TooltipConfiguration to ShowDescription. That call sets the pivot, width and offset position,
 * with offsets scaled from a 1920x1080 reference, then fills in localized text. After the frame
 * ends, the panel is kept inside the screen edges and made visible through CanvasGroup alpha.
 * HideDescription sets alpha back to 0, so the object stays active throughout.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Tooltip : MonoBehaviour
{
    public static Tooltip Instance;
    public RectTransform rectTransform;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;

    private CanvasGroup _canvas;
    private ContentSizeFitter _contentSizeFitter;

    private const float EXPECTED_SCREEN_WIDTH = 1920f;
    private const float EXPECTED_SCREEN_HEIGHT = 1080f;

    private void Awake()
    {
        // A second Tooltip destroys its whole GameObject, so only one panel exists.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        _canvas = GetComponent<CanvasGroup>();
        _contentSizeFitter = GetComponent<ContentSizeFitter>();
    }

    void OnDestroy()
    {
        // Clears the static only if it still refers to this object, so triggers stop reaching a
        // destroyed panel.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void UpdateDescription(string titleKey, string descriptionKey)
    {
        // An empty key hides that text line, but the text is still assigned from localization.
        title.gameObject.SetActive(!string.IsNullOrEmpty(titleKey));
        title.text = LocalizationManager.instance.GetLocalizedValue(titleKey);

        description.gameObject.SetActive(!string.IsNullOrEmpty(descriptionKey));
        description.text = LocalizationManager.instance.GetLocalizedValue(descriptionKey);

        // Forces the layout to rebuild so the size reflects the new text before the edge checks.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    public void ShowDescription(string titleKey, string descriptionKey, Vector2 position, TooltipConfiguration _tooltipConfiguration)
    {
        RectTransform tooltipRect = transform.transform as RectTransform;

        // A bottom pivot (y 0) makes the box grow upward from the anchor point. A top pivot makes
        // it grow downward.
        tooltipRect.pivot = new Vector2(0.5f, _tooltipConfiguration.displayAbove ? 0 : 1);

        // This test reads the fit mode left by the previous call, because the new mode is applied
        // further down.
        if (_contentSizeFitter.horizontalFit == ContentSizeFitter.FitMode.Unconstrained)
        {
            tooltipRect.sizeDelta = new Vector2(
                _tooltipConfiguration.textWidth,
                tooltipRect.sizeDelta.y
            );
        }

        // Offsets are in reference pixels scaled to the screen. For example, offset.y 45 on a
        // 720-pixel-high screen gives 45*720/1080 = 30 px, negated when the tooltip shows below.
        tooltipRect.position = new Vector2(
            position.x + _tooltipConfiguration.offset.x * Screen.width / EXPECTED_SCREEN_WIDTH,
            position.y + _tooltipConfiguration.offset.y * Screen.height / EXPECTED_SCREEN_HEIGHT * (_tooltipConfiguration.displayAbove ? 1 : -1)
        );

        _contentSizeFitter.horizontalFit = _tooltipConfiguration.horizontalFitMode;
        UpdateDescription(titleKey, descriptionKey);
        StartCoroutine(ShowCoroutine(tooltipRect, position, _tooltipConfiguration.offset));
    }

    System.Collections.IEnumerator ShowCoroutine(RectTransform tooltipRect, Vector2 position, Vector2 offset)
    {
        // Waiting for the end of the frame lets the layout settle before measuring. The panel
        // becomes visible only after repositioning, so it never flashes at an off-screen spot.
        yield return new WaitForEndOfFrame();
        RepositionVertically(tooltipRect, position, offset.y);
        RepositionHorizontally(tooltipRect);
        _canvas.alpha = 1;
    }

    public void RepositionVertically(RectTransform tooltipRect, Vector2 position, float verticalDistance)
    {
        float directionFactor = 0f;
        // Converts sizeDelta to screen pixels. For example, a height of 200 on a 720-pixel screen
        // gives about 133.3.
        float localHeight = tooltipRect.sizeDelta.y * Screen.height / EXPECTED_SCREEN_HEIGHT;

        // The bottom edge is tested with pivot.y and the top edge with its complement, so the
        // part of the box on each side of the anchor point is counted.
        if (tooltipRect.position.y - localHeight * tooltipRect.pivot.y < 0f)
        {
            directionFactor = 1f;
        }
        else if (tooltipRect.position.y + localHeight * (1f - tooltipRect.pivot.y) > Screen.height)
        {
            directionFactor = -1f;
        }

        if (directionFactor == 0f) return;

        // Overflow at the bottom flips the box to sit above the anchor. Overflow at the top flips
        // it below.
        tooltipRect.pivot = new Vector2(tooltipRect.pivot.x, directionFactor == 1f ? 0 : 1);

        tooltipRect.position = new Vector2(position.x, position.y + verticalDistance * Screen.height / EXPECTED_SCREEN_HEIGHT * directionFactor);
    }

    public void RepositionHorizontally(RectTransform tooltipRect)
    {
        float directionFactor = 0f;
        float localWidth = tooltipRect.sizeDelta.x * Screen.width / EXPECTED_SCREEN_WIDTH;

        // Example: a width of 300 at 1920 wide and pivot.x 0.5 at x = 100 gives 100 - 150 < 0, so
        // the box is pinned to the left edge.
        if (tooltipRect.position.x - localWidth * tooltipRect.pivot.x < 0f)
        {
            directionFactor = 1f;
        }
        else if (tooltipRect.position.x + localWidth * tooltipRect.pivot.x > Screen.width)
        {
            directionFactor = -1f;
        }

        if (directionFactor == 0f) return;

        tooltipRect.pivot = new Vector2(directionFactor == 1f ? 0 : 1, tooltipRect.pivot.y);

        // The box is pinned flush to the overflowing screen edge by matching pivot.x to that edge.
        tooltipRect.position = new Vector2(directionFactor == 1f ? 0 : Screen.width, tooltipRect.position.y);
    }

    public void HideDescription()
    {
        // Unity's overloaded == reports a destroyed object as null, so calls through a stale
        // reference return early.
        if (this == null) return;
        _canvas.alpha = 0;
    }
}
