using UnityEngine;

// Scales the content (by default the first child) so its design size fits this rect, capped at the
// maximum scale, and centres it. Runs in edit mode too.
[ExecuteAlways]
public class LevelSelectorFitter : MonoBehaviour
{
    [SerializeField] RectTransform _content;
    [SerializeField] Vector2 _designSize = new Vector2(1000f, 200f);
    [SerializeField] float _maxScale = 1f;

    private RectTransform _rect;
    private Vector2 _lastSize;

    void OnEnable()
    {
        _rect = transform as RectTransform;
        if (_content == null && transform.childCount > 0) _content = transform.GetChild(0) as RectTransform;
        Fit();
    }

    /// <summary>
    /// Recomputes when this rect's size changes.
    /// </summary>
    void OnRectTransformDimensionsChange() => Fit();

    void LateUpdate()
    {
        // Parent layout groups can resize without notifying this rect; the size check is the backstop.
        if (_rect != null && _rect.rect.size != _lastSize) Fit();
    }

    // Height this layout needs at the given width.
    public float PreferredHeightForWidth(float width)
    {
        // A zero or negative design width cannot give a ratio, so the unscaled design height is
        // returned.
        if (_designSize.x <= 0f) return _designSize.y;
        // Example: design 1000x200, width 500, max scale 1 gives 200 * 0.5 = 100.
        return _designSize.y * Mathf.Min(_maxScale, width / _designSize.x);
    }

    private void Fit()
    {
        if (_rect == null || _content == null || _designSize.x <= 0f || _designSize.y <= 0f) return;
        Vector2 size = _rect.rect.size;
        // A collapsed rect would give a zero scale, so fitting waits until it has size.
        if (size.x <= 0f || size.y <= 0f) return;
        _lastSize = size;

        // The smaller axis ratio keeps the whole design visible; e.g. rect 500x200 on 1000x200
        // gives min(0.5, 1, 1) = 0.5.
        float scale = Mathf.Min(size.x / _designSize.x, size.y / _designSize.y, _maxScale);
        _content.localScale = Vector3.one * scale;
        _content.anchorMin = _content.anchorMax = new Vector2(0.5f, 0.5f);
        _content.anchoredPosition = Vector2.zero;
    }
}
