using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Toggle you click the richtext that slides down to show more of the description
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class ExpandableDescription : MonoBehaviour, IPointerClickHandler
{
    [Header("References")]
    [SerializeField]
    [Tooltip("The text that gets clamped / expanded.")]
    private TMP_Text _description;
    [Tooltip("Optional arrow / chevron that flips when expanded.")]
    [SerializeField] private RectTransform _arrow;
    [Tooltip("Extra pixels added to the collapsed height (e.g. for descenders).")]
    [SerializeField] private float _extraCollapsedHeight;
    [Tooltip("Extra layouts to force-rebuild on every change (e.g. an outer panel / scroll content the parent walk doesn't reach).")]
    [SerializeField] private RectTransform[] _extraRebuildTargets;

    [Header("Settings")]
    [SerializeField, Min(1)]
    [Tooltip("How many lines stay visible while collapsed.")]
    private int _collapsedLines = 2;
    [Tooltip("Z rotation applied to the arrow while expanded.")]
    [SerializeField] private float _arrowExpandedAngle = 180f;
    [SerializeField] bool _startExpanded;

    [Header("Fade")]
    [Tooltip("Height (px) of the soft fade at the bottom of the collapsed text. 0 disables the fade.")]
    [SerializeField] private float _fadeHeight = 30f;
    [Header("Animation")]
    [SerializeField] private float _animationDuration = 0.25f;

    /// <summary>
    /// Treated as no line limit; clamping is done by the layout height and mask instead.
    /// </summary>
    private const int Unlimited = 99999;

    private LayoutElement _descriptionLayout;
    private ContentSizeFitter _descriptionFitter;
    private bool _expanded;
    private bool _rebuilding;
    private bool _applyingFade;
    /// <summary>
    /// Set during Apply so that text-change events raised by our own measuring do not recurse into
    /// Apply.
    /// </summary>
    private bool _busy;
    private Coroutine _animation;

    public bool IsExpanded => _expanded;

    void Awake()
    {
        if (_description == null)
        {
            Debug.LogError($"{nameof(ExpandableDescription)} on '{name}' has no description assigned.", this);
            enabled = false;
            return;
        }

        _descriptionLayout = _description.GetComponent<LayoutElement>();
        if (_descriptionLayout == null)
            _descriptionLayout = _description.gameObject.AddComponent<LayoutElement>();

        _descriptionFitter = _description.GetComponent<ContentSizeFitter>();
        // A fitter would overwrite the height that SetHeight pins through the LayoutElement.
        if (_descriptionFitter != null) // The height is driven manually
            _descriptionFitter.enabled = false;

        // The mask hides lines below the collapsed height; the fade only softens the edge.
        if (_description.GetComponent<RectMask2D>() == null) // Clips to the layout height
            _description.gameObject.AddComponent<RectMask2D>();

        _description.maxVisibleLines = Unlimited;
    }

    void OnEnable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(OnTextChanged);
        // Re-applies without animation each time the object is enabled, so it always starts in the
        // configured state.
        Apply(_startExpanded, animate: false);
    }

    void OnDisable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(OnTextChanged);
        // A stopped coroutine never reaches FinishState, so the next Apply must fully rebuild the
        // state.
        StopAnimation();
    }

    public void OnPointerClick(PointerEventData eventData) => Toggle();

    public void Toggle() => Apply(!_expanded, animate: true);

    public void SetExpanded(bool expanded) => Apply(expanded, animate: true);

    public void Refresh() => Apply(_expanded, animate: false);

    // Applies the collapsed / expanded layout state.
    private void Apply(bool expanded, bool animate)
    {
        _busy = true;
        _expanded = expanded;
        StopAnimation();

        // Must be on before measuring or animating, because FinishState turns it off once the text
        // is fully expanded.
        _descriptionLayout.enabled = true;

        var target = expanded ? MeasureFullHeight() : MeasureCollapsedHeight();
        if (animate && isActiveAndEnabled && _animationDuration > 0f)
            _animation = StartCoroutine(Animate(_descriptionLayout.preferredHeight, target, expanded));
        else
        {
            SetHeight(target);
            FinishState(expanded);
        }

        _busy = false;
    }

    // Animated layout between the collapsed and expanded states.
    private IEnumerator Animate(float from, float to, bool expanded)
    {
        var time = 0f;

        var fromAngle = _arrow != null ? _arrow.localEulerAngles.z : 0f;
        var toAngle = expanded ? _arrowExpandedAngle : 0f;

        while (time < _animationDuration)
        {
            // Unscaled time keeps the animation running while the game is paused.
            time += Time.unscaledDeltaTime;
            var weight = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(time / _animationDuration));

            SetHeight(Mathf.Lerp(from, to, weight));
            if (_arrow != null)
                _arrow.localRotation = Quaternion.Euler(0f, 0f, Mathf.LerpAngle(fromAngle, toAngle, weight));

            yield return null;
        }

        SetHeight(to);
        if (_arrow != null)
            _arrow.localRotation = Quaternion.Euler(0f, 0f, toAngle);

        _animation = null;
        // Runs only after the final frame, so the layout element is released only at full height.
        FinishState(expanded);
    }

    // Runs once the target height is reached: an expanded description goes back to its natural size.
    private void FinishState(bool expanded)
    {
        if (expanded)
        {
            // Disabling the layout element lets the text follow its natural preferred height, so
            // later text changes still resize it.
            _descriptionLayout.enabled = false;
            RebuildLayout();
            // Zero visible height with expanded set skips the fade, restoring full alpha.
            ApplyTextFade(0f);
        }
    }

    // Pins the description to the given height.
    private void SetHeight(float height)
    {
        _descriptionLayout.minHeight = height;
        _descriptionLayout.preferredHeight = height;

        RebuildLayout();

        ApplyTextFade(height);
    }

    // Height of the collapsed text = top -> bottom of the first N lines.
    private float MeasureCollapsedHeight()
    {
        _description.maxVisibleLines = Unlimited;
        _description.ForceMeshUpdate();

        var info = _description.textInfo;
        if (info != null && info.lineCount > 0 && info.characterCount > 0)
        {
            var visibleLines = Mathf.Min(_collapsedLines, info.lineCount);
            // Ascender of the first line minus descender of the last visible line; e.g. 40 and -20
            // give 60 px.
            var measured = info.lineInfo[0].ascender - info.lineInfo[visibleLines - 1].descender;

            // Values of 1 px or less are treated as no layout yet and fall back to the font
            // estimate.
            if (measured > 1f)
                return measured + _extraCollapsedHeight;
        }

        // Fallback: estimate from the (auto sized) font metrics.
        return EstimateCollapsedHeightFromFontMetrics();
    }

    // Approximates the collapsed height from the fonts line height (used when the text has no layout info).
    private float EstimateCollapsedHeightFromFontMetrics()
    {
        var lineHeight = _description.fontSize * 1.2f; // Fallback line height

        var font = _description.font;
        if (font != null)
        {
            var pointSize = font.faceInfo.pointSize;
            if (pointSize > 0f)
                lineHeight = font.faceInfo.lineHeight * (_description.fontSize / pointSize);
        }

        return lineHeight * _collapsedLines + _extraCollapsedHeight;
    }

    // Height of the full text (all lines).
    private float MeasureFullHeight()
    {
        _description.maxVisibleLines = Unlimited;
        _description.ForceMeshUpdate();

        return _description.preferredHeight;
    }

    // Soft fade at the bottom of the collapsed text: vertices become more transparent towards
    // the bottom of the visible area and are fully transparent (Alpha = 0) below it.
    private void ApplyTextFade(float visibleHeight)
    {
        // The guard flag also stops OnTextChanged from re-applying while the vertex colours are
        // written.
        if (_applyingFade)
            return; // Ignore the OnTextChanged fired by our own UpdateVertexData call.

        _applyingFade = true;

        _description.ForceMeshUpdate();

        var info = _description.textInfo;
        if (info == null || info.characterCount == 0 || info.lineCount == 0)
        {
            _applyingFade = false;
            return;
        }

        // No fade while expanded, when disabled by a zero fade height, or when the height is under
        // 1 px.
        var fading = !_expanded && _fadeHeight > 0f && visibleHeight > 1f;
        // Position is the top of the first line moved down by the visible height, in text-local y.
        var fadeStart = info.lineInfo[0].ascender - visibleHeight; // Everything below this is fully transparent

        for (var i = 0; i < info.characterCount; i++)
        {
            var character = info.characterInfo[i];
            if (!character.isVisible)
                continue;

            var meshIndex = character.materialReferenceIndex;
            var vertexIndex = character.vertexIndex;
            var colors = info.meshInfo[meshIndex].colors32;
            var vertices = info.meshInfo[meshIndex].vertices;

            for (var corner = 0; corner < 4; corner++)
            {
                var color = colors[vertexIndex + corner];

                if (fading)
                {
                    // Zero at fadeStart, rising to full opacity _fadeHeight above it; e.g. 15 px
                    // above with a 30 px fade halves the alpha.
                    var factor = Mathf.Clamp01((vertices[vertexIndex + corner].y - fadeStart) / _fadeHeight);
                    // Scales the mesh's current alpha, which ForceMeshUpdate has just regenerated,
                    // so the fade does not build up across calls.
                    color.a = (byte)(color.a * factor);
                }

                colors[vertexIndex + corner] = color;
            }
        }

        _description.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);

        _applyingFade = false;
    }

    // Re-measures when the text changes after layout (e.g. auto size picked a new font size).
    private void OnTextChanged(Object obj)
    {
        // Ignores events from other texts and any raised while this component is measuring,
        // fading, rebuilding or animating.
        if (obj != _description || _busy || _applyingFade || _rebuilding || _animation != null || !isActiveAndEnabled)
            return;

        Apply(_expanded, animate: false);
    }

    private void StopAnimation()
    {
        if (_animation != null)
        {
            StopCoroutine(_animation);
            _animation = null;
        }
    }

    // Rebuilds this element and every layout group up the hierarchy so sizes stay correct.
    private void RebuildLayout()
    {
        if (_rebuilding)
            return;

        _rebuilding = true;

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

        for (var parent = transform.parent; parent != null; parent = parent.parent)
        {
            // Only ancestors with a layout group or fitter are rebuilt, since other parents do not
            // size from children.
            if (parent.GetComponent<LayoutGroup>() != null || parent.GetComponent<ContentSizeFitter>() != null)
                LayoutRebuilder.ForceRebuildLayoutImmediate(parent as RectTransform);
        }

        if (_extraRebuildTargets != null)
        {
            foreach (var target in _extraRebuildTargets)
            {
                if (target != null)
                    LayoutRebuilder.ForceRebuildLayoutImmediate(target);
            }
        }

        _rebuilding = false;
    }

    // Keeps the collapsed line count correct when the panel is resized (e.g. orientation change).
    void OnRectTransformDimensionsChange()
    {
        // Only a resting collapsed state is re-measured; expanded text already follows its natural
        // height.
        if (_rebuilding || _expanded || _animation != null || !isActiveAndEnabled || _description == null)
            return;

        Apply(expanded: false, animate: false);
    }
}
