/*
 * Shifts a UI Graphic's vertices by an animated offset to nudge an arrow. Hover eases to
 * _hoverOffset when the Selectable is interactable, and exit eases back to zero. Clicking an
 * interactable arrow pushes it out further and settles it back; clicking a disabled one shakes it
 * sideways. Only one tween runs at a time, each killed before the next starts, on unscaled time
 * and linked to the GameObject.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class LevelSelectorArrowNudge : BaseMeshEffect, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]
    [Tooltip("Local space; the right arrow is rotated 180 degrees, so the same value points outward on both")]
    private Vector2 _hoverOffset = new Vector2(-5f, 0f);

    [SerializeField] private float _duration = 0.15f;
    [SerializeField] private Ease _ease = Ease.OutCubic;
    [SerializeField] private float _tapDistance = 2f;
    [SerializeField] private float _shakeDuration = 0.3f;
    [SerializeField] private float _shakeStrength = 4f;

    private Selectable _selectable;
    private Vector2 _offset;
    private Tween _tween;
    private bool _hovered;

    protected override void Awake()
    {
        base.Awake();
        _selectable = GetComponent<Selectable>();
    }

    /// <summary>
    /// Kills the tween and zeroes the offset, so a re-enabled arrow starts unshifted.
    /// </summary>
    protected override void OnDisable()
    {
        _tween?.Kill();
        _offset = Vector2.zero;
        base.OnDisable();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _hovered = true;
        if (Interactable)
        {
            NudgeTo(_hoverOffset);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _hovered = false;
        // Always returns to zero, even when the arrow is not interactable.
        NudgeTo(Vector2.zero);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _tween?.Kill();

        if (!Interactable)
        {
            // The shake moves along local x only and fades out, then snaps to zero when it
            // completes.
            _tween = DOTween.Shake(() => (Vector3)_offset, v => SetOffset(v), _shakeDuration,
                    new Vector3(_shakeStrength, 0f, 0f), vibrato: 20, randomness: 0f, fadeOut: true,
                    randomnessMode: ShakeRandomnessMode.Full)
                .SetUpdate(true)
                .SetLink(gameObject)
                .OnComplete(() => SetOffset(Vector2.zero));
            return;
        }

        // Example with the defaults: the arrow goes to (-10, 0) over 0.075 s, then eases to (-5,
        // 0) if still hovered, or to zero if not, over 0.15 s.
        Vector2 restOffset = _hovered ? _hoverOffset : Vector2.zero;

        _tween = DOTween.Sequence()
            .SetUpdate(true)
            .SetLink(gameObject)
            .Append(DOTween.To(() => _offset, SetOffset, _hoverOffset * _tapDistance, _duration * 0.5f)
                .SetEase(Ease.OutQuad))
            .Append(DOTween.To(() => _offset, SetOffset, restOffset, _duration).SetEase(_ease));
    }

    /// <summary>
    /// A missing Selectable counts as interactable.
    /// </summary>
    private bool Interactable => _selectable == null || _selectable.IsInteractable();

    private void NudgeTo(Vector2 target)
    {
        _tween?.Kill();
        _tween = DOTween.To(() => _offset, SetOffset, target, _duration)
            .SetEase(_ease)
            .SetUpdate(true)
            .SetLink(gameObject);
    }

    /// <summary>
    /// Marking the vertices dirty makes the Graphic rebuild its mesh, so ModifyMesh applies the new
    /// offset.
    /// </summary>
    private void SetOffset(Vector2 offset)
    {
        _offset = offset;
        graphic.SetVerticesDirty();
    }

    /// <summary>
    /// Adds the offset to every vertex position. Nothing is done while the effect is inactive or
    /// the offset is zero.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || _offset == Vector2.zero)
        {
            return;
        }

        var vertex = new UIVertex();
        for (int n = 0; n < vh.currentVertCount; n++)
        {
            vh.PopulateUIVertex(ref vertex, n);
            vertex.position += (Vector3)_offset;
            vh.SetUIVertex(vertex, n);
        }
    }
}
