using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

// Gives a card a parallax "hover tilt" toward the cursor and a slight hover/selected scale
// bump. It only drives the card's RectTransform localScale and a per-vertex perspective warp
// of its graphics; it never writes the card's rotation.
[RequireComponent(typeof(RectTransform))]
public class CardHoverTilt : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Target")]
    [Tooltip("Rect that defines the card and is scaled. Defaults to this object's RectTransform.")]
    [FormerlySerializedAs("_rectTransformToModify")]
    [SerializeField] private RectTransform rectTransformToModify;

    [Tooltip("Extra transforms scaled together with the card — e.g. a glow or shadow living outside the card rect. Children of the card rect already follow it and do not need listing here.")]
    [SerializeField] private RectTransform[] _additionalScaleTargets;

    [Header("Scale")]
    [SerializeField] private float _hoverScale = 1.05f;
    [SerializeField] private float _selectedScale = 1.03f;

    [Header("Tilt")]
    [SerializeField] private bool _tiltY = true;
    [SerializeField] private bool _tiltX = false;
    [SerializeField] private float _maxTiltAngle = 10f;
    [SerializeField] private bool _tiltTowardsCursor = true;

    [SerializeField] Graphic[] _excludeFromWarp;

    [Header("Perspective")]
    [SerializeField] float _perspectiveDistanceFactor = 2.5f;
    [SerializeField] int _warpSubdivisions = 20;

    [Header("Smoothing")]
    [Tooltip("Higher = snappier. Frame-rate independent easing speed.")]
    [SerializeField] private float _smoothSpeed = 12f;

    private Canvas _canvas;
    private Camera _eventCamera;
    private bool _isHovered;
    private bool _isSelected;
    private Graphic[] _graphics;

    // screen rect (pixels) + canvas
    private Vector2 _screenCenter;
    private Vector2 _screenHalfSize;
    private Vector3 _initialScale;

    // additional scale targets: their authored scale + rest position, captured while the
    // card is at rest so every frame scales RELATIVE to authored (never compounds).
    private Vector3[] _additionalScaleInitial;
    private Vector3[] _additionalRestPos;
    private Vector3 _cardRestPos;
    private bool _additionalRestCaptured;

    // current/target animation state
    private float _targetScale = 1f;
    private float _currentScale = 1f;
    private float _appliedScale = 1f;
    private Vector2 _targetTilt;
    private Vector2 _currentTilt;
    private Vector2 _lastDirtyTilt;
    private bool _hasTicked;
    private bool _isSettled;
    private bool _warpActive;

    // per-frame precomputed warp (local space)
    private Vector2 _center;
    private float _viewDistance;
    private float _sinAx, _cosAx, _sinAy, _cosAy;

    public bool WarpActive => _warpActive;
    public RectTransform CardRect => rectTransformToModify;
    public int WarpSubdivisions => _warpSubdivisions;

    private void Awake()
    {
        // Fallback when no rect is assigned; every later step reads rectTransformToModify, so it
        // must be set before anything else in Awake.
        if (rectTransformToModify == null)
        {
            rectTransformToModify = GetComponent<RectTransform>();
        }

        _canvas = GetComponentInParent<Canvas>();
        // Captured before any scaling is applied, so all later scale writes are multiples of this
        // authored scale and never compound.
        _initialScale = rectTransformToModify.localScale;
        // Runs before the warpers are created and dirtied, so the first rebuilt mesh already has
        // the TEXCOORD1 channel.
        EnableTexCoord1Channel();
        EnsureWarpers();
        SetGraphicsDirty();
    }

    // Make sure the TEXCOORD1 shader channel is enabled on this canvas and on the root
    // canvas, so the mesh carries that channel for the warped graphics.
    private void EnableTexCoord1Channel()
    {
        if (_canvas != null)
        {
            _canvas.additionalShaderChannels |= AdditionalCanvasShaderChannels.TexCoord1;
        }

        Canvas root = _canvas != null ? _canvas.rootCanvas : null;
        if (root != null)
        {
            root.additionalShaderChannels |= AdditionalCanvasShaderChannels.TexCoord1;
        }
    }

    // Capture the rest pose of the card and of the additional scale targets. A layout
    // update is forced first so the captured positions are the settled ones.
    private void CaptureAdditionalRest()
    {
        int n = _additionalScaleTargets != null ? _additionalScaleTargets.Length : 0;
        if (n > 0)
        {
            // Only forced when there are extra targets, since a full canvas update is costly and
            // only their positions need settled layout.
            Canvas.ForceUpdateCanvases();
        }

        _cardRestPos = rectTransformToModify.position;
        // Arrays are reallocated only when the target count changes; a null entry keeps its
        // previous or zero slot and is skipped when applied.
        if (_additionalScaleInitial == null || _additionalScaleInitial.Length != n)
        {
            _additionalScaleInitial = new Vector3[n];
            _additionalRestPos = new Vector3[n];
        }

        for (int i = 0; i < n; i++)
        {
            if (_additionalScaleTargets[i] != null)
            {
                _additionalScaleInitial[i] = _additionalScaleTargets[i].localScale;
                _additionalRestPos[i] = _additionalScaleTargets[i].position;
            }
        }
        _additionalRestCaptured = true;
    }

    // Keep the configured extra transforms (e.g. a glow behind the card) scaled in lockstep
    // with the card and moved with it. Each frame's scale and position are derived from the
    // captured rest values, never from the current ones, so it is fully reversible.
    private void ApplyAdditionalScale()
    {
        if (_additionalScaleTargets == null || _additionalScaleTargets.Length == 0)
        {
            return;
        }

        // Re-capture whenever this card is at rest scale (or nothing was captured yet).
        if (!_additionalRestCaptured || Mathf.Abs(_currentScale - 1f) < 0.0005f)
        {
            CaptureAdditionalRest();
        }

        // Scale each target's offset from the card by the card's current scale, so it stays
        // concentric with the card at a proportional distance.
        Vector3 cardPos = rectTransformToModify.position;
        for (int i = 0; i < _additionalScaleTargets.Length; i++)
        {
            RectTransform t = _additionalScaleTargets[i];
            if (t == null)
            {
                continue;
            }

            // Example: a glow 10 units left of the card at rest, with the card at 1.05, is placed
            // 10.5 units left of the card's current position.
            t.position = cardPos + (_additionalRestPos[i] - _cardRestPos) * _currentScale;
            t.localScale = _additionalScaleInitial[i] * _currentScale;
        }
    }

    private void EnsureWarpers()
    {
        // Includes inactive children, so graphics enabled later are warped too. A graphic added
        // after Awake gets no warper.
        Graphic[] all = rectTransformToModify.GetComponentsInChildren<Graphic>(true);
        List<Graphic> warped = new List<Graphic>(all.Length);
        foreach (Graphic g in all)
        {
            CardTiltMeshWarp warper = g.GetComponent<CardTiltMeshWarp>();
            if (IsExcluded(g))
            {
                if (warper != null)
                {
                    // Init(null) detaches an existing warper on an excluded graphic, so it stops
                    // following this card's tilt.
                    warper.Init(null);
                }
                continue;
            }
            if (warper == null)
            {
                warper = g.gameObject.AddComponent<CardTiltMeshWarp>();
            }
            warper.Init(this);
            warped.Add(g);
        }
        _graphics = warped.ToArray();
    }

    private bool IsExcluded(Graphic g)
    {
        if (_excludeFromWarp == null)
        {
            return false;
        }

        foreach (Graphic excluded in _excludeFromWarp)
        {
            if (excluded == g)
            {
                return true;
            }
        }
        return false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHovered = true;
        _isSettled = false;
        // The entering camera is stored for camera-space and world-space canvases; ResolveCamera
        // ignores it on overlay canvases.
        _eventCamera = eventData.enterEventCamera;
        _targetScale = ComputeTargetScale();
        // The screen rect is measured once on enter, so the tilt mapping does not feed back on the
        // card's own growth while hovered.
        CaptureScreenRect();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHovered = false;
        _isSettled = false;
        _targetScale = ComputeTargetScale();
        _targetTilt = Vector2.zero;
    }

    private float RestScale() => _isSelected ? _selectedScale : 1f;

    private float ComputeTargetScale()
    {
        // Max keeps a selected card from shrinking on hover when _hoverScale is set below
        // _selectedScale.
        return _isHovered ? Mathf.Max(_hoverScale, RestScale()) : RestScale();
    }

    public void SetSelected(bool selected)
    {
        _isSelected = selected;
        _isSettled = false;
        _targetScale = ComputeTargetScale();
        // Apply synchronously before the first Update so the card starts at its rest scale
        // with no one-frame scale pop-in. Later changes animate in Update().
        if (!_hasTicked)
        {
            _currentScale = _targetScale;
            _appliedScale = _currentScale;
            rectTransformToModify.localScale = _initialScale * _currentScale;
            ApplyAdditionalScale();
        }
    }

    private void Update()
    {
        // Settled = nothing left to animate. Pointer events and SetSelected clear it again.
        if (_isSettled)
        {
            return;
        }

        if (_isHovered)
        {
            UpdateTargetTilt();
        }

        // Exponential easing: with speed 12 at 60 fps, t ≈ 0.18 per frame, and it converges at the
        // same rate at any frame rate.
        float t = 1f - Mathf.Exp(-_smoothSpeed * Time.deltaTime);
        _currentScale = Mathf.Lerp(_currentScale, _targetScale, t);
        _currentTilt = Vector2.Lerp(_currentTilt, _targetTilt, t);

        // Snap to target once the remaining difference is tiny so
        // the lerp asymptote never produces a long sub-pixel slide.
        if (Mathf.Abs(_currentScale - _targetScale) < 0.0005f)
        {
            _currentScale = _targetScale;
        }
        // Squared threshold of 0.0004 means the tilt snaps once it is within 0.02 degrees of its
        // target.
        if ((_currentTilt - _targetTilt).sqrMagnitude < 0.0004f)
        {
            _currentTilt = _targetTilt;
        }

        // localScale is a full mesh-dirty rebuild, so skip it while the card is static.
        if (_currentScale != _appliedScale)
        {
            _appliedScale = _currentScale;
            rectTransformToModify.localScale = _initialScale * _currentScale;
        }
        // Called every unsettled frame, even when the card's scale is unchanged, so extra targets
        // follow a card that moves while scaled.
        ApplyAdditionalScale();
        _hasTicked = true;

        // Warp while hovered or while a tilt is still easing out.
        bool wasWarping = _warpActive;
        // The 0.0004 check keeps the warp alive while an unhovered tilt is still easing back, so
        // the card does not flatten in a single frame.
        _warpActive = (_tiltX || _tiltY) && (_maxTiltAngle > 0f) && (_isHovered || _currentTilt.sqrMagnitude > 0.0004f);

        // Redraw only when the tilt has moved enough to matter visually, and once more
        // when the warp ends so the vertices flatten back.
        if (_warpActive)
        {
            PrecomputeWarp();
            // Squared 0.01 means a redraw only happens after the tilt moves more than 0.1 degrees,
            // which avoids a mesh rebuild every frame.
            if ((_currentTilt - _lastDirtyTilt).sqrMagnitude > 0.01f)
            {
                _lastDirtyTilt = _currentTilt;
                SetGraphicsDirty();
            }
        }
        else if (wasWarping)
        {
            _warpActive = false;
            // Resetting this makes the next hover's first tilt step count as movement from flat.
            _lastDirtyTilt = Vector2.zero;
            SetGraphicsDirty();
        }

        // Settle once scale and tilt have reached their targets with zero tilt and no warp.
        // A card with additional scale targets only settles at rest scale, so those targets
        // keep following it while it is scaled.
        bool hasExtra = _additionalScaleTargets != null && _additionalScaleTargets.Length > 0;
        bool atRestScale = Mathf.Abs(_currentScale - 1f) < 0.0005f;
        // Settling stops Update entirely, so only pointer events and SetSelected can wake the
        // card.
        if (!_isHovered && !_warpActive && _currentScale == _targetScale &&
            _currentTilt == _targetTilt && _targetTilt == Vector2.zero && (atRestScale || !hasExtra))
        {
            if (atRestScale)
            {
                // Release the captured rest pose so it is re-captured next time.
                _additionalRestCaptured = false;
            }
            _isSettled = true;
        }
    }

    private void PrecomputeWarp()
    {
        Rect r = rectTransformToModify.rect;
        _center = r.center;
        // The view distance scales with the card, so the perspective strength looks the same at
        // any card size. With factor 2.5, a 200×300 card gives a distance of 750.
        _viewDistance = Mathf.Max(r.width, r.height) * _perspectiveDistanceFactor;

        float axr = _currentTilt.x * Mathf.Deg2Rad;
        float ayr = _currentTilt.y * Mathf.Deg2Rad;
        _sinAx = Mathf.Sin(axr);
        _cosAx = Mathf.Cos(axr);
        _sinAy = Mathf.Sin(ayr);
        _cosAy = Mathf.Cos(ayr);
    }

    // Perspective-warps one card-local point using the tilt precomputed this frame.
    public Vector2 WarpCardLocalPoint(Vector3 cardLocal)
    {
        float px = cardLocal.x - _center.x;
        float py = cardLocal.y - _center.y;

        // rotate about y
        float rx = px * _cosAy;
        float rz = -px * _sinAy;

        // rotate about x (direct math with precomputed sin/cos)
        float wy = py * _cosAx - rz * _sinAx;
        float wz = py * _sinAx + rz * _cosAx;

        float denom = _viewDistance - wz;
        // Guards a point at or behind the eye from dividing by zero or flipping; such a point is
        // left unscaled.
        float scale = denom <= 0.0001f ? 1f : _viewDistance / denom;

        return new Vector2(rx * scale + _center.x, wy * scale + _center.y);
    }

    private void SetGraphicsDirty()
    {
        if (_graphics == null)
        {
            return;
        }
        foreach (Graphic g in _graphics)
        {
            if (g != null)
            {
                g.SetVerticesDirty();
            }
        }
    }

    /// <summary>
    /// Static and shared by all cards; this is valid only because Unity calls it on the main
    /// thread.
    /// </summary>
    private static readonly Vector3[] _cornerBuffer = new Vector3[4];

    // Capture the card's on-screen rect when the pointer enters, for cursor mapping.
    private void CaptureScreenRect()
    {
        Camera cam = ResolveCamera();
        rectTransformToModify.GetWorldCorners(_cornerBuffer);
        Vector2 bl = RectTransformUtility.WorldToScreenPoint(cam, _cornerBuffer[0]);
        Vector2 tr = RectTransformUtility.WorldToScreenPoint(cam, _cornerBuffer[2]);
        _screenCenter = (bl + tr) * 0.5f;
        _screenHalfSize = new Vector2(Mathf.Abs(tr.x - bl.x) * 0.5f, Mathf.Abs(tr.y - bl.y) * 0.5f);
    }

    private Camera ResolveCamera()
    {
        if (_canvas != null && _canvas.renderMode != RenderMode.ScreenSpaceOverlay)
        {
            return _eventCamera != null ? _eventCamera : _canvas.worldCamera;
        }
        return null;
    }

    private void UpdateTargetTilt()
    {
        // Guards against dividing by zero before a screen rect has been captured or when the card
        // collapses to zero size.
        if (_screenHalfSize.x <= 0f || _screenHalfSize.y <= 0f)
        {
            return;
        }

        Vector2 d = (Vector2)Input.mousePosition - _screenCenter;
        float nx = Mathf.Clamp(d.x / _screenHalfSize.x, -1f, 1f);
        float ny = Mathf.Clamp(d.y / _screenHalfSize.y, -1f, 1f);
        // With the sign at -1, the Y rotation is inverted so the side of the card under the cursor
        // tilts toward the viewer.
        float sign = _tiltTowardsCursor ? -1f : 1f;

        _targetTilt.y = _tiltY ? nx * _maxTiltAngle * sign : 0f;
        // The X tilt uses the opposite sign because screen Y and the X rotation axis point in
        // opposite senses.
        _targetTilt.x = _tiltX ? ny * _maxTiltAngle * -sign : 0f;
    }
}
