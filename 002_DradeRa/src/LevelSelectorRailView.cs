using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// One rail segment: the line leading into the badge at this position and, optionally, a filled
// progress image. The line can look solid, dotted or be hidden, and takes the completed colour
// (and sprite, if set) once its rank is reached.
public class LevelSelectorRailView : MonoBehaviour
{
    [SerializeField] Image _line;
    [SerializeField] Sprite _solidSprite;
    [SerializeField] Sprite _dottedSprite;
    [Tooltip("Solid line once completed; empty keeps the solid sprite and only changes colour")]
    [SerializeField] Sprite _completedSprite;
    [SerializeField] Image.Type _solidType = Image.Type.Simple;
    [SerializeField] Image.Type _dottedType = Image.Type.Tiled;

    [SerializeField] Image _progressFill;
    [SerializeField] Color _defaultColor = new Color(0.6f, 0.6f, 0.65f);
    [SerializeField] Color _completedColor = new Color(0.55f, 0.35f, 0.9f);

    public RectTransform RectTransform => transform as RectTransform;
    public Image ProgressFill => _progressFill;
    public Image Line => _line;

    // Tween the line to the completed colour and fade the progress fill away. Earlier tweens on the
    // images are killed first.
    public Tween FadeToCompleted(float duration)
    {
        _line.DOKill();
        // Swap to the completed sprite up front; the colour tweens separately.
        if (_completedSprite != null && _line.sprite == _solidSprite) _line.sprite = _completedSprite;
        var seq = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
        seq.Append(_line.DOColor(_completedColor, duration));
        // Only a visible fill is faded; an inactive one is left alone.
        if (_progressFill != null && _progressFill.gameObject.activeSelf)
        {
            _progressFill.DOKill();
            seq.Join(_progressFill.DOFade(0f, duration));
        }
        return seq;
    }
    public Tween FadeFromCompleted(float duration)
    {
        _line.DOKill();
        // The current colour is the target, so the line starts at the completed colour and tweens
        // back to its present look.
        var target = _line.color;
        _line.color = _completedColor;
        return _line.DOColor(target, duration).SetUpdate(true).SetLink(gameObject);
    }

    void OnValidate() => AutoWire();
    void Awake() => AutoWire();

    void AutoWire()
    {
        foreach (var image in GetComponentsInChildren<Image>(true))
        {
            // A Filled image is taken as the progress fill; the first other image becomes the
            // line.
            if (image.type == Image.Type.Filled)
            {
                if (_progressFill == null) _progressFill = image;
            }
            else if (_line == null)
            {
                _line = image;
            }
        }
    }

    // progress < 0 hides the progress fill.
    public void Show(RailLook look, float progress = -1f, bool completed = false)
    {
        _line.gameObject.SetActive(look != RailLook.None);
        // Colour is set even for a hidden line, so it is right when the line shows again.
        _line.color = completed ? _completedColor : _defaultColor;
        if (look != RailLook.None)
        {
            _line.sprite = look == RailLook.Dotted ? _dottedSprite
                    : (completed && _completedSprite != null ? _completedSprite : _solidSprite);
            _line.type = look == RailLook.Dotted ? _dottedType : _solidType;
        }

        if (_progressFill != null)
        {
            _progressFill.gameObject.SetActive(progress >= 0f);
            // fillAmount is a 0 to 1 fraction; Image clamps larger values.
            if (progress >= 0f) _progressFill.fillAmount = progress;
        }
    }
}
