/*
 * Fades a zone mesh's edge and fill colours and alphas by driving four shader properties on a
 * per-object material. Start sets up that material and records the starting alphas. ChangeColor,
 * Hide and Show all go through StartBlend, which stops any blend in progress and runs a coroutine
 * that lerps from the material's current values to the targets over hideSpeed seconds. A visible
 * flag, changed only when a Hide or Show blend finishes, turns Hide and Show into no-ops when the
 * zone is already in the requested state.
 */
using System;
using System.Collections;
using UnityEngine;

public class ZoneShaderController : MonoBehaviour
{
    [Header("Assign the source Material (asset) here")]
    public Material material;

    [SerializeField]
    private float hideSpeed = 0.35f;

    private struct OriginalAlpha
    {
        public float outsideAlpha, insideAlpha;
    }
    /// <summary>
    /// Alphas read in Start; Show fades back to these values.
    /// </summary>
    private OriginalAlpha originalAlpha;

    /// <summary>
    /// The running blend, kept so that a new blend can stop it; set back to null when a blend ends.
    /// </summary>
    private Coroutine _blendRoutine;
    private Material  _material;
    private MeshRenderer _renderer;
    /// <summary>
    /// Starts true and changes only in the completion callbacks of Hide and Show blends.
    /// </summary>
    private bool _visible = true;

    /// <summary>
    /// Property IDs are looked up once per type, so the per-frame sets avoid string lookups.
    /// </summary>
    static readonly int EdgeColorID = Shader.PropertyToID("_EdgeColor");
    static readonly int FillColorID = Shader.PropertyToID("_FillColor");
    static readonly int EdgeAlphaID = Shader.PropertyToID("_EdgeAlpha");
    static readonly int FillAlphaID = Shader.PropertyToID("_FillAlpha");


    Color _currEdge;
    Color _currFill;
    void Start()
    {
        _renderer = GetComponent<MeshRenderer>();
        // Without a renderer, _material stays null and every public method returns early.
        if (_renderer == null)
        {
            Debug.LogWarning($">>> ZoneShaderController: No MeshRenderer on {gameObject.name}");
            return;
        }

        // Use the assigned material (if any) or fall back to instantiating renderer's material.
        _material = material != null ? Instantiate(material) : _renderer.material;
        _renderer.material = _material; // ensure renderer uses the instantiated material

        originalAlpha = new OriginalAlpha {
            outsideAlpha = _material.GetFloat(EdgeAlphaID),
            insideAlpha  = _material.GetFloat(FillAlphaID)
        };
    }

    /// <summary>
    /// A negative alpha keeps that property's current value: insideAlpha -1 with a current fill
    /// alpha of 0.4 holds fill alpha at 0.4 while the colours blend. The visible flag is left
    /// unchanged.
    /// </summary>
    public void ChangeColor(Color outsideColor, Color insideColor, float outsideAlpha = -1f, float insideAlpha = -1f)
    {
        if (_material == null) return;

        var currentEdgeAlpha = _material.GetFloat(EdgeAlphaID);
        var currentFillAlpha = _material.GetFloat(FillAlphaID);

        float finalOutsideAlpha = outsideAlpha >= 0f ? outsideAlpha : currentEdgeAlpha;
        float finalInsideAlpha  = insideAlpha  >= 0f ? insideAlpha  : currentFillAlpha;

        StartBlend(outsideColor, insideColor, finalOutsideAlpha, finalInsideAlpha, hideSpeed);
    }

    public void ToggleVisibility()
    {
        if (_visible) Hide();
        else Show();
    }

    public void Hide()
    {
        if (_material == null) return;
        if (!_visible) return;

        // Current colours become the targets, so only the alphas fade, down to zero.
        _currEdge = _material.GetColor(EdgeColorID);
        _currFill = _material.GetColor(FillColorID);

        StartBlend(_currEdge, _currFill, 0f, 0f, hideSpeed, () => { _visible = false; });
    }

    public void Show()
    {
        if (_material == null) return;
        if (_visible) return;

        _currEdge = _material.GetColor(EdgeColorID);
        _currFill = _material.GetColor(FillColorID);

        // Restores the alphas recorded in Start, not any alpha set later through ChangeColor.
        StartBlend(_currEdge, _currFill, originalAlpha.outsideAlpha, originalAlpha.insideAlpha, hideSpeed ,() => { _visible = true; });
    }

    void StartBlend(Color targetOutsideColor, Color targetInsideColor, float targetOutsideAlpha, float targetInsideAlpha, float duration, Action onComplete = null)
    {
        if (_blendRoutine != null) StopCoroutine(_blendRoutine);
        // A negative duration is clamped to zero, which makes the coroutine apply the targets at
        // once.
        _blendRoutine = StartCoroutine(BlendRoutine(targetOutsideColor, targetInsideColor,targetOutsideAlpha,targetInsideAlpha, Mathf.Max(0f, duration), onComplete));
    }

    IEnumerator BlendRoutine(Color targetOutsideColor, Color targetInsideColor, float targetOutsideAlpha, float targetInsideAlpha, float duration, Action onComplete)
    {
        // Starts from the material's present values, so a blend that interrupts another continues
        // from where the first one stopped instead of jumping.
        var startOutsideColor = _material.GetColor(EdgeColorID);
        var startInsideColor  = _material.GetColor(FillColorID);
        var startOutsideAlpha = _material.GetFloat(EdgeAlphaID);
        var startInsideAlpha  = _material.GetFloat(FillAlphaID);

        // Zero duration applies the targets and completes at once, which also keeps the division
        // below from dividing by zero.
        if (duration <= 0f)
        {
            _material.SetColor(EdgeColorID, targetOutsideColor);
            _material.SetColor(FillColorID,  targetInsideColor);
            _material.SetFloat(EdgeAlphaID,  targetOutsideAlpha);
            _material.SetFloat(FillAlphaID,  targetInsideAlpha);

            onComplete?.Invoke();

            _blendRoutine = null;
            yield break;
        }

        float t = 0f;
        while (t < 1f)
        {
            // t grows by frame time over duration: at 0.35 s and 0.035 s frames it reaches 1 after
            // about ten frames, and it may pass 1 on the last step, which both Lerp calls clamp.
            t += Time.deltaTime / duration;
            _material.SetColor(EdgeColorID, Color.Lerp(startOutsideColor, targetOutsideColor, t));
            _material.SetColor(FillColorID, Color.Lerp(startInsideColor, targetInsideColor, t));
            _material.SetFloat(EdgeAlphaID, Mathf.Lerp(startOutsideAlpha, targetOutsideAlpha, t));
            _material.SetFloat(FillAlphaID, Mathf.Lerp(startInsideAlpha, targetInsideAlpha, t));
            yield return null;
        }

        // Writes the exact targets after the loop, so the end state does not depend on where t
        // stopped.
        _material.SetColor(EdgeColorID, targetOutsideColor);
        _material.SetColor(FillColorID, targetInsideColor);
        _material.SetFloat(EdgeAlphaID, targetOutsideAlpha);
        _material.SetFloat(FillAlphaID, targetInsideAlpha);

        _currEdge = _material.GetColor(EdgeColorID);
        _currFill = _material.GetColor(FillColorID);

        // Runs only after the final values are set, so the visible flag flips only when the fade
        // has fully completed.
        onComplete?.Invoke();

        _blendRoutine = null;
    }
}
