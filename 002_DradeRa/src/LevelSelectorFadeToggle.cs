/*
 * Lazily attaches a fade controller to a UI element and shows or hides it through a CanvasGroup
 * and the RectTransform's anchored position. On reuses the component already on the target or adds
 * one, so repeated calls share one controller and its state. Hidden means alpha 0, offset by
 * _slide, not interactable, and the object deactivated once the fade-out ends.
 */
using DG.Tweening;
using UnityEngine;

// Fades and slides a secondary element (such as a level label) in and out. The first call to
// SetVisible snaps it into place without a tween.
public class LevelSelectorFadeToggle : MonoBehaviour
{
    [SerializeField] Vector2 _slide = new Vector2(0f, -8f);
    [SerializeField] float _duration = 0.2f;
    [SerializeField] Ease _ease = Ease.OutCubic;

    CanvasGroup _group;
    RectTransform _rect;
    Vector2 _basePosition;
    bool _initialized;
    bool _visible;

    public static LevelSelectorFadeToggle On(Component target)
    {
        if (!target.TryGetComponent<LevelSelectorFadeToggle>(out var fade))
        {
            fade = target.gameObject.AddComponent<LevelSelectorFadeToggle>();
        }
        return fade;
    }

    public void SetVisible(bool visible)
    {
        // After the first call, asking for the current state again does nothing, so callers can
        // repeat it without restarting tweens.
        if (_initialized && visible == _visible) return;
        _visible = visible;

        if (!_initialized)
        {
            _initialized = true;
            _rect = transform as RectTransform;
            // The anchored position at first use is the resting place, and every later slide is
            // measured from it.
            _basePosition = _rect.anchoredPosition;
            if (!TryGetComponent(out _group)) _group = gameObject.AddComponent<CanvasGroup>();
            _group.alpha = visible ? 1f : 0f;
            _group.interactable = visible;
            _group.blocksRaycasts = visible;
            gameObject.SetActive(visible);
            return;
        }

        // Killing running tweens first lets a reversed call start from wherever the last one left
        // off.
        _group.DOKill();
        _rect.DOKill();
        _group.interactable = visible;
        _group.blocksRaycasts = visible;
        if (visible)
        {
            // A reused element may still be hidden from its previous life.
            if (!gameObject.activeSelf)
            {
                _group.alpha = 0f;
                _rect.anchoredPosition = _basePosition + _slide;
                gameObject.SetActive(true);
            }
            _group.DOFade(1f, _duration).SetEase(_ease).SetUpdate(true).SetLink(gameObject);
            _rect.DOAnchorPos(_basePosition, _duration).SetEase(_ease).SetUpdate(true).SetLink(gameObject);
        }
        else if (gameObject.activeSelf)
        {
            // An already inactive object is skipped here, since it is hidden.
            _group.DOFade(0f, _duration).SetEase(_ease).SetUpdate(true).SetLink(gameObject);
            _rect.DOAnchorPos(_basePosition + _slide, _duration).SetEase(_ease).SetUpdate(true)
                    .SetLink(gameObject).OnComplete(() => gameObject.SetActive(false));
        }
    }
}
