/*
 * These components run per-card UI effects on Unity UI. CardTiltMeshWarp is a mesh modifier that
 * reshapes a Graphic's vertices through a CardHoverTilt controller while its warp is active, and
 * writes per-vertex card-relative clip data into uv1 when the material uses the rounded mask
 * shader. ExpandOnHover, SelectedCardAnimation, SelectedCardBarAnimation and UISlideFadeReveal
 * tween sizes, alpha, scales, tint and position in coroutines. Each keeps a single coroutine
 * handle and stops the running one before starting another, so only one tween at a time writes to
 * the values it drives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Until Init supplies a controller, ModifyMesh leaves the mesh untouched. Each rebuild takes one
/// of four paths: write clip data only, rebuild a plain quad as a grid, subdivide triangles, or
/// warp the existing vertices in place.
/// </summary>
public class CardTiltMeshWarp : MonoBehaviour, IMeshModifier
{
	private const string RoundedShaderName = "UI/SoftRoundedMask";

	private CardHoverTilt _controller;

	private RectTransform _rectTransform;

	private RectTransform _cardRect;

	private Graphic _graphic;

	/// <summary>
	/// Set in Init when a GradientImage has no sprite, so its vertex layout is warped as given and
	/// never regridded or subdivided.
	/// </summary>
	private bool _forceWarpInPlace;

	private bool _roundedThisPass;

	/// <summary>
	/// The rounded-shader test is redone only when the material reference changes, so the shader
	/// name comparison does not run on every rebuild.
	/// </summary>
	private Material _cachedClipMaterial;

	private bool _cachedRounded;

	/// <summary>
	/// Maps graphic-local points to card-local points. It is rebuilt at the start of each warped or
	/// clipped pass.
	/// </summary>
	private Matrix4x4 _graphicToCard;

	private Matrix4x4 _cardToGraphic;

	/// <summary>
	/// Card centre and half extents are taken from the card rect each pass and read by ClipDataFor.
	/// </summary>
	private Vector2 _cardCenter;

	private float _cardHalfW;

	private float _cardHalfH;

	/// <summary>
	/// Reused between rebuilds so subdivision does not allocate new lists each time. They are
	/// created lazily on the first subdivision.
	/// </summary>
	private List<UIVertex> _scratchA;

	private List<UIVertex> _scratchB;

	public void Init(CardHoverTilt controller)
	{
		_controller = controller;
		_rectTransform = (RectTransform)base.transform;
		_graphic = GetComponent<Graphic>();
		GradientImage component = GetComponent<GradientImage>();
		_forceWarpInPlace = component != null && component.sprite == null;
	}

	private void Awake()
	{
		_rectTransform = (RectTransform)base.transform;
		if (_graphic == null)
		{
			_graphic = GetComponent<Graphic>();
		}
	}

	public void ModifyMesh(Mesh mesh)
	{
	}

	public void ModifyMesh(VertexHelper vh)
	{
		if (_controller == null)
		{
			return;
		}
		_cardRect = _controller.CardRect;
		if (_cardRect == null)
		{
			return;
		}
		// The rounded check comes before the early return because clip data is still needed when
		// the card is not warping.
		_roundedThisPass = UsesRoundedClip();
		bool warpActive = _controller.WarpActive;
		if (!warpActive && !_roundedThisPass)
		{
			return;
		}
		// The transform is composed as graphic local to world to card local. It is computed before
		// branching so the clip-only path and the warp paths both use it.
		_graphicToCard = _cardRect.worldToLocalMatrix * _rectTransform.localToWorldMatrix;
		_cardToGraphic = _rectTransform.worldToLocalMatrix * _cardRect.localToWorldMatrix;
		Rect rect = _cardRect.rect;
		_cardCenter = rect.center;
		_cardHalfW = rect.width * 0.5f;
		_cardHalfH = rect.height * 0.5f;
		if (!warpActive)
		{
			WriteClipDataInPlace(vh);
			return;
		}
		// The subdivision count is clamped to at least 1. The grid path is only taken when the
		// count exceeds 1.
		int subdivisions = Mathf.Max(1, _controller.WarpSubdivisions);
		Rect ownRect = _rectTransform.rect;
		// A graphic under 16 units on its shorter side is warped vertex by vertex instead of being
		// regridded.
		bool tooSmall = Mathf.Min(ownRect.width, ownRect.height) < 16f;
		// A four-vertex quad becomes a grid. For example, 4 subdivisions give 5×5 = 25 vertices
		// and 32 triangles. Larger meshes get two rounds of triangle splitting, so 2 triangles
		// become 32.
		if (!_forceWarpInPlace && !tooSmall && vh.currentVertCount == 4 && subdivisions > 1)
		{
			WarpAsGrid(vh, subdivisions);
		}
		else if (!_forceWarpInPlace && !tooSmall && vh.currentVertCount > 4)
		{
			WarpWithSubdivision(vh, 2);
		}
		else
		{
			WarpInPlace(vh);
		}
	}

	/// <summary>
	/// Reports whether the graphic's material uses the rounded mask shader. A missing Graphic
	/// counts as not rounded.
	/// </summary>
	private bool UsesRoundedClip()
	{
		if (_graphic == null)
		{
			_graphic = GetComponent<Graphic>();
		}
		if (_graphic == null)
		{
			return false;
		}
		Material material = _graphic.material;
		if (!ReferenceEquals(material, _cachedClipMaterial))
		{
			_cachedClipMaterial = material;
			_cachedRounded = material != null && material.shader != null && material.shader.name == RoundedShaderName;
		}
		return _cachedRounded;
	}

	/// <summary>
	/// Works on the triangle stream, where every triangle has its own three vertices. Each pass
	/// replaces every triangle with four triangles built from its edge midpoints, so the triangle
	/// count is multiplied by 4 per pass.
	/// </summary>
	private void WarpWithSubdivision(VertexHelper vh, int passes)
	{
		if (_scratchA == null)
		{
			_scratchA = new List<UIVertex>();
			_scratchB = new List<UIVertex>();
		}
		List<UIVertex> current = _scratchA;
		current.Clear();
		vh.GetUIVertexStream(current);
		List<UIVertex> next = _scratchB;
		for (int i = 0; i < passes; i++)
		{
			next.Clear();
			for (int j = 0; j < current.Count; j += 3)
			{
				UIVertex a = current[j];
				UIVertex b = current[j + 1];
				UIVertex c = current[j + 2];
				UIVertex midAB = LerpVertex(a, b, 0.5f);
				UIVertex midBC = LerpVertex(b, c, 0.5f);
				UIVertex midCA = LerpVertex(c, a, 0.5f);
				next.Add(a);
				next.Add(midAB);
				next.Add(midCA);
				next.Add(midAB);
				next.Add(b);
				next.Add(midBC);
				next.Add(midCA);
				next.Add(midBC);
				next.Add(c);
				next.Add(midAB);
				next.Add(midBC);
				next.Add(midCA);
			}
			// After the swap, current holds the newest result and next is free to be cleared on
			// the following pass.
			List<UIVertex> swap = current;
			current = next;
			next = swap;
		}
		vh.Clear();
		for (int v = 0; v < current.Count; v++)
		{
			UIVertex vertex = current[v];
			// Clip data has to be read from the position before the next line overwrites it with
			// the warped one.
			if (_roundedThisPass)
			{
				vertex.uv1 = ClipDataFor(vertex.position);
			}
			vertex.position = WarpPosition(vertex.position);
			vh.AddVert(vertex);
		}
		for (int t = 0; t < current.Count; t += 3)
		{
			vh.AddTriangle(t, t + 1, t + 2);
		}
	}

	/// <summary>
	/// Keeps the vertex count and triangles as they are and only moves positions, writing clip data
	/// first when the rounded shader is in use.
	/// </summary>
	private void WarpInPlace(VertexHelper vh)
	{
		UIVertex vertex = default(UIVertex);
		int currentVertCount = vh.currentVertCount;
		for (int i = 0; i < currentVertCount; i++)
		{
			vh.PopulateUIVertex(ref vertex, i);
			if (_roundedThisPass)
			{
				vertex.uv1 = ClipDataFor(vertex.position);
			}
			vertex.position = WarpPosition(vertex.position);
			vh.SetUIVertex(vertex, i);
		}
	}

	/// <summary>
	/// Treats vertices 0 to 3 as bottom-left, top-left, top-right and bottom-right. Each grid
	/// vertex is interpolated bilinearly, along the bottom and top edges first and then between
	/// them, so uv0, colour and the other channels stay consistent across the grid.
	/// </summary>
	private void WarpAsGrid(VertexHelper vh, int subdivisions)
	{
		UIVertex v = default(UIVertex);
		UIVertex v2 = default(UIVertex);
		UIVertex v3 = default(UIVertex);
		UIVertex v4 = default(UIVertex);
		vh.PopulateUIVertex(ref v, 0);
		vh.PopulateUIVertex(ref v2, 1);
		vh.PopulateUIVertex(ref v3, 2);
		vh.PopulateUIVertex(ref v4, 3);
		vh.Clear();
		int rowLength = subdivisions + 1;
		for (int i = 0; i < rowLength; i++)
		{
			float rowT = (float)i / (float)subdivisions;
			for (int j = 0; j < rowLength; j++)
			{
				float columnT = (float)j / (float)subdivisions;
				UIVertex a = LerpVertex(v, v4, columnT);
				UIVertex b = LerpVertex(v2, v3, columnT);
				UIVertex vertex = LerpVertex(a, b, rowT);
				if (_roundedThisPass)
				{
					vertex.uv1 = ClipDataFor(vertex.position);
				}
				vertex.position = WarpPosition(vertex.position);
				vh.AddVert(vertex);
			}
		}
		for (int k = 0; k < subdivisions; k++)
		{
			for (int l = 0; l < subdivisions; l++)
			{
				int bottomLeft = k * rowLength + l;
				int topLeft = (k + 1) * rowLength + l;
				int topRight = (k + 1) * rowLength + l + 1;
				int bottomRight = k * rowLength + l + 1;
				// Neighbouring cells split along opposite diagonals, in a checkerboard. Both
				// branches keep the same winding.
				if ((l + k) % 2 == 0)
				{
					vh.AddTriangle(bottomLeft, topLeft, topRight);
					vh.AddTriangle(topRight, bottomRight, bottomLeft);
				}
				else
				{
					vh.AddTriangle(bottomLeft, topLeft, bottomRight);
					vh.AddTriangle(topLeft, topRight, bottomRight);
				}
			}
		}
	}

	private void WriteClipDataInPlace(VertexHelper vh)
	{
		UIVertex vertex = default(UIVertex);
		int currentVertCount = vh.currentVertCount;
		for (int i = 0; i < currentVertCount; i++)
		{
			vh.PopulateUIVertex(ref vertex, i);
			vertex.uv1 = ClipDataFor(vertex.position);
			vh.SetUIVertex(vertex, i);
		}
	}

	/// <summary>
	/// Gives the point's offset from the card centre in xy and the card's half width and height in
	/// zw. For a 200×300 card centred at the origin, card-local point (50, -100) gives (50, -100,
	/// 100, 150).
	/// </summary>
	private Vector4 ClipDataFor(Vector3 graphicLocalPos)
	{
		Vector3 cardPos = _graphicToCard.MultiplyPoint3x4(graphicLocalPos);
		return new Vector4(cardPos.x - _cardCenter.x, cardPos.y - _cardCenter.y, _cardHalfW, _cardHalfH);
	}

	/// <summary>
	/// Goes through world space into card-local space and lets the controller move x and y while z
	/// is kept, then maps the result back to graphic-local space.
	/// </summary>
	private Vector3 WarpPosition(Vector3 localPos)
	{
		Vector3 worldPos = _rectTransform.TransformPoint(localPos);
		Vector3 cardLocal = _cardRect.InverseTransformPoint(worldPos);
		Vector2 warped = _controller.WarpCardLocalPoint(cardLocal);
		Vector3 warpedWorld = _cardRect.TransformPoint(new Vector3(warped.x, warped.y, cardLocal.z));
		return _rectTransform.InverseTransformPoint(warpedWorld);
	}

	/// <summary>
	/// Starts from a copy of a, so any field not interpolated here keeps a's value.
	/// </summary>
	private static UIVertex LerpVertex(UIVertex a, UIVertex b, float t)
	{
		UIVertex result = a;
		result.position = Vector3.Lerp(a.position, b.position, t);
		result.normal = Vector3.Lerp(a.normal, b.normal, t);
		result.tangent = Vector4.Lerp(a.tangent, b.tangent, t);
		result.color = Color32.Lerp(a.color, b.color, t);
		result.uv0 = Vector4.Lerp(a.uv0, b.uv0, t);
		result.uv1 = Vector4.Lerp(a.uv1, b.uv1, t);
		result.uv2 = Vector4.Lerp(a.uv2, b.uv2, t);
		result.uv3 = Vector4.Lerp(a.uv3, b.uv3, t);
		return result;
	}
}
/// <summary>
/// Pointer enter and exit call the public OnHoverCard and OnExitHover, which can also be called
/// directly.
/// </summary>
public class ExpandOnHover : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private float _animationDuration = 0.2f;

	[SerializeField]
	private float _sizeMultiplication = 1.3f;

	[SerializeField]
	private AnimationCurve _expandAnimationCurve;

	[SerializeField]
	private AnimationCurve _shrinkAnimationCurve;

	[SerializeField]
	private RectTransform _rectTransformToModify;

	/// <summary>
	/// These defaults are replaced in Awake by CalculateSizes.
	/// </summary>
	private Vector2 _targetSize = new Vector2(2f, 2f);

	private Vector2 _initialSize = new Vector2(1.5f, 1.5f);

	private Coroutine _sizeCoroutine;

	private void Awake()
	{
		if (_rectTransformToModify == null)
		{
			_rectTransformToModify = GetComponent<RectTransform>();
		}
		// Sizes are read before the anchors are changed. With stretch anchors, sizeDelta is how
		// far the rect exceeds its parent, so a sizeDelta of (20, 10) grows to (26, 13), and (0,
		// 0) does not grow.
		CalculateSizes();
		_rectTransformToModify.anchorMin = new Vector2(0f, 0f);
		_rectTransformToModify.anchorMax = new Vector2(1f, 1f);
		_rectTransformToModify.pivot = new Vector2(0.5f, 0.5f);
	}

	private void CalculateSizes()
	{
		_initialSize = _rectTransformToModify.sizeDelta;
		_targetSize = _rectTransformToModify.sizeDelta * _sizeMultiplication;
	}

	public void OnHoverCard()
	{
		if (_sizeCoroutine != null)
		{
			StopCoroutine(_sizeCoroutine);
		}
		_sizeCoroutine = StartSizeGrowthCoroutine();
	}

	public void OnExitHover()
	{
		if (_sizeCoroutine != null)
		{
			StopCoroutine(_sizeCoroutine);
		}
		_sizeCoroutine = StartSizeReduce();
	}

	private Coroutine StartSizeGrowthCoroutine()
	{
		return StartCoroutine(StartSizeLerp(_targetSize, _expandAnimationCurve));
	}

	private Coroutine StartSizeReduce()
	{
		return StartCoroutine(StartSizeLerp(_initialSize, _shrinkAnimationCurve));
	}

	/// <summary>
	/// Starts from the current sizeDelta, so reversing mid-animation continues from wherever the
	/// rect is. LerpUnclamped lets a curve overshoot. The final assignment snaps to the target,
	/// because the loop ends before reaching t = 1.
	/// </summary>
	private IEnumerator StartSizeLerp(Vector2 targetSize, AnimationCurve curve)
	{
		float timeElapsed = 0f;
		Vector2 initialTransitionDelta = _rectTransformToModify.sizeDelta;
		while (timeElapsed < _animationDuration)
		{
			float t = curve.Evaluate(timeElapsed / _animationDuration);
			Vector2 sizeDelta = Vector2.LerpUnclamped(initialTransitionDelta, targetSize, t);
			_rectTransformToModify.sizeDelta = sizeDelta;
			timeElapsed += Time.deltaTime;
			yield return null;
		}
		_rectTransformToModify.sizeDelta = targetSize;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		OnHoverCard();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		OnExitHover();
	}
}
/// <summary>
/// Fades a highlight CanvasGroup between 0 and 1 and keeps its GameObject inactive whenever the
/// highlight ends hidden.
/// </summary>
public class SelectedCardAnimation : MonoBehaviour
{
	[SerializeField]
	private CanvasGroup _highlightGroup;

	[SerializeField]
	private AnimationCurve _fadeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	[SerializeField]
	private float _duration = 0.2f;

	private Coroutine _routine;

	private void Awake()
	{
		if (!(_highlightGroup == null))
		{
			_highlightGroup.alpha = 0f;
			_highlightGroup.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// A missing highlight makes this a no-op. A disabled component cannot start a coroutine, so
	/// the target is applied at once instead.
	/// </summary>
	public void SetSelected(bool isSelected)
	{
		if (!(_highlightGroup == null))
		{
			if (_routine != null)
			{
				StopCoroutine(_routine);
			}
			float target = (isSelected ? 1f : 0f);
			if (base.isActiveAndEnabled)
			{
				_routine = StartCoroutine(Fade(target));
			}
			else
			{
				ApplyImmediate(target);
			}
		}
	}

	private void ApplyImmediate(float target)
	{
		_highlightGroup.alpha = target;
		_highlightGroup.gameObject.SetActive(target > 0f);
	}

	private IEnumerator Fade(float target)
	{
		// The object is activated before fading in so the fade is visible. It is deactivated only
		// after a fade-out finishes.
		if (target > 0f)
		{
			_highlightGroup.gameObject.SetActive(value: true);
		}
		float start = _highlightGroup.alpha;
		float time = 0f;
		while (time < _duration)
		{
			float progress = ((_duration <= 0f) ? 1f : (time / _duration));
			_highlightGroup.alpha = Mathf.LerpUnclamped(start, target, _fadeCurve.Evaluate(progress));
			time += Time.deltaTime;
			yield return null;
		}
		_highlightGroup.alpha = target;
		if (target <= 0f)
		{
			_highlightGroup.gameObject.SetActive(value: false);
		}
		_routine = null;
	}
}
/// <summary>
/// SetSelected animates the bar's Y scale, the title's scale and vertical offset, and the tint
/// together. After SetLocked, selection changes are ignored and hover only fades the tint. Both
/// animations share one routine handle, so either one cuts the other off midway.
/// </summary>
public class SelectedCardBarAnimation : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[Header("Bar")]
	[SerializeField]
	private RectTransform _barTransform;

	[SerializeField]
	private float _selectedBarScaleY = 1.28f;

	[Header("Title")]
	[SerializeField]
	private RectTransform _titleTransform;

	[SerializeField]
	private float _selectedTitleScaleY = 1.12f;

	[SerializeField]
	private float _selectedTitleOffsetY = -8f;

	[Header("Tint")]
	[SerializeField]
	private Image _tintOverlay;

	[SerializeField]
	[Range(0f, 1f)]
	private float _tintAlpha = 0.12f;

	[Header("Shared")]
	[SerializeField]
	private float _duration = 0.22f;

	/// <summary>
	/// The curve peaks at 1.1 at 55% of the way and settles at 1. With LerpUnclamped, a bar going
	/// from 1 to 1.28 briefly reaches 1 + 0.28 × 1.1 = 1.308.
	/// </summary>
	[SerializeField]
	private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 3f), new Keyframe(0.55f, 1.1f, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));

	private Coroutine _routine;

	/// <summary>
	/// Scales are tracked here rather than read back from the transforms, so an interrupted
	/// animation resumes from the last written value.
	/// </summary>
	private float _barScale = 1f;

	private float _titleScale = 1f;

	private Image _barImage;

	/// <summary>
	/// The title's anchored position captured in Awake is the base that offsets are added to.
	/// </summary>
	private Vector2 _titleAnchor;

	private bool _titleAnchorCached;

	private bool _isLocked;

	private void Awake()
	{
		if (_titleTransform != null)
		{
			_titleAnchor = _titleTransform.anchoredPosition;
			_titleAnchorCached = true;
		}
		if (_barTransform != null)
		{
			_barImage = _barTransform.GetComponent<Image>();
		}
		if (_tintOverlay != null)
		{
			_tintOverlay.color = Color.clear;
		}
	}

	/// <summary>
	/// Locking is one-way. Nothing in this class clears it.
	/// </summary>
	public void SetLocked()
	{
		_isLocked = true;
	}

	public void SetSelected(bool isSelected)
	{
		if (!_isLocked)
		{
			if (_routine != null)
			{
				StopCoroutine(_routine);
			}
			_routine = StartCoroutine(Animate(isSelected));
		}
	}

	public void OnPointerEnter(PointerEventData _)
	{
		if (_isLocked)
		{
			ShowTint(show: true);
		}
	}

	public void OnPointerExit(PointerEventData _)
	{
		if (_isLocked)
		{
			ShowTint(show: false);
		}
	}

	private void ShowTint(bool show)
	{
		if (!(_tintOverlay == null))
		{
			if (_routine != null)
			{
				StopCoroutine(_routine);
			}
			_routine = StartCoroutine(AnimateTintOnly(show));
		}
	}

	private IEnumerator AnimateTintOnly(bool show)
	{
		// The tint reuses the bar image's colour with _tintAlpha, or white when there is no bar
		// image. Hiding the tint fades to fully transparent.
		Color color = ((_barImage != null) ? _barImage.color : Color.white);
		Color target = (show ? new Color(color.r, color.g, color.b, _tintAlpha) : Color.clear);
		Color start = _tintOverlay.color;
		float time = 0f;
		while (time < _duration)
		{
			float progress = ((_duration <= 0f) ? 1f : (time / _duration));
			float t = _curve.Evaluate(progress);
			_tintOverlay.color = Color.LerpUnclamped(start, target, t);
			time += Time.deltaTime;
			yield return null;
		}
		_tintOverlay.color = target;
		_routine = null;
	}

	private IEnumerator Animate(bool isSelected)
	{
		float targetBar = (isSelected ? _selectedBarScaleY : 1f);
		float targetTitle = (isSelected ? _selectedTitleScaleY : 1f);
		float targetOffsetY = (isSelected ? _selectedTitleOffsetY : 0f);
		Color color = ((_barImage != null) ? _barImage.color : Color.white);
		Color targetTint = (isSelected ? new Color(color.r, color.g, color.b, _tintAlpha) : Color.clear);
		float startBar = _barScale;
		float startTitle = _titleScale;
		// The start offset is measured from the cached anchor. With the anchor at y 40 and the
		// title at y 35, the offset starts at -5 and a selected target of -8 ends at y 32.
		float startOffsetY = ((_titleTransform != null) ? (_titleTransform.anchoredPosition.y - (_titleAnchorCached ? _titleAnchor.y : 0f)) : 0f);
		Color startTint = ((_tintOverlay != null) ? _tintOverlay.color : Color.clear);
		float time = 0f;
		while (time < _duration)
		{
			float progress = ((_duration <= 0f) ? 1f : (time / _duration));
			float t = _curve.Evaluate(progress);
			_barScale = Mathf.LerpUnclamped(startBar, targetBar, t);
			if (_barTransform != null)
			{
				_barTransform.localScale = new Vector3(1f, _barScale, 1f);
			}
			_titleScale = Mathf.LerpUnclamped(startTitle, targetTitle, t);
			if (_titleTransform != null)
			{
				_titleTransform.localScale = new Vector3(_titleScale, _titleScale, 1f);
				float offsetY = Mathf.LerpUnclamped(startOffsetY, targetOffsetY, t);
				float baseY = (_titleAnchorCached ? _titleAnchor.y : 0f);
				_titleTransform.anchoredPosition = new Vector2(_titleAnchorCached ? _titleAnchor.x : _titleTransform.anchoredPosition.x, baseY + offsetY);
			}
			if (_tintOverlay != null)
			{
				_tintOverlay.color = Color.LerpUnclamped(startTint, targetTint, t);
			}
			time += Time.deltaTime;
			yield return null;
		}
		_barScale = targetBar;
		if (_barTransform != null)
		{
			_barTransform.localScale = new Vector3(1f, _barScale, 1f);
		}
		_titleScale = targetTitle;
		if (_titleTransform != null)
		{
			_titleTransform.localScale = new Vector3(_titleScale, _titleScale, 1f);
			float finalBaseY = (_titleAnchorCached ? _titleAnchor.y : 0f);
			_titleTransform.anchoredPosition = new Vector2(_titleAnchorCached ? _titleAnchor.x : _titleTransform.anchoredPosition.x, finalBaseY + targetOffsetY);
		}
		if (_tintOverlay != null)
		{
			_tintOverlay.color = targetTint;
		}
		_routine = null;
	}
}
/// <summary>
/// The anchored position at first initialisation is the shown position. Hidden means alpha 0 and an
/// offset of _distance toward the SlideFrom side. Awake puts the element into its hidden state.
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
public class UISlideFadeReveal : MonoBehaviour
{
	public enum SlideFrom
	{
		Below,
		Above,
		Left,
		Right
	}

	[Header("Slide")]
	[SerializeField]
	private SlideFrom _slideFrom;

	[Tooltip("How far (in anchored units) the element travels while revealing.")]
	[SerializeField]
	private float _distance = 80f;

	[SerializeField]
	[Header("Timing")]
	private float _duration = 0.25f;

	[Tooltip("Use unscaled time so the animation runs regardless of Time.timeScale.")]
	[SerializeField]
	private bool _useUnscaledTime = true;

	[Header("Layout")]
	[Tooltip("Optional. Layout rebuilt one frame after Show() — once content has settled. Point it at the outermost auto-sized rect (often this object). Leave null for fixed-size elements.")]
	[SerializeField]
	private RectTransform _rebuildLayoutRoot;

	[Header("Behaviour")]
	[Tooltip("Automatically Show() whenever this GameObject becomes enabled. Leave off when a controller calls Show() explicitly, to avoid a redundant double-trigger.")]
	[SerializeField]
	private bool _playOnEnable;

	[Tooltip("Disable the GameObject once a Hide() animation finishes.")]
	[SerializeField]
	private bool _deactivateOnHide;

	private RectTransform _rect;

	private CanvasGroup _canvasGroup;

	private Vector2 _shownPosition;

	private bool _initialized;

	private Coroutine _animation;

	private float DeltaTime
	{
		get
		{
			if (!_useUnscaledTime)
			{
				return Time.deltaTime;
			}
			return Time.unscaledDeltaTime;
		}
	}

	private void Awake()
	{
		EnsureInitialized();
		ApplyHiddenState();
	}

	private void OnEnable()
	{
		if (_playOnEnable)
		{
			Show();
		}
	}

	public void Show()
	{
		EnsureInitialized();
		// Show and Hide may run before Awake, so each initialises itself first.
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(value: true);
		}
		// A parent may still be inactive, and then no coroutine can run, so the shown state is
		// applied directly.
		if (!base.gameObject.activeInHierarchy)
		{
			_canvasGroup.alpha = 1f;
			_rect.anchoredPosition = _shownPosition;
			return;
		}
		// ShowRoutine starts from the hidden state, so Show always plays the full reveal even when
		// the element is partly shown.
		RestartAnimation(ShowRoutine());
	}

	public void Hide()
	{
		EnsureInitialized();
		if (!base.gameObject.activeInHierarchy)
		{
			ApplyHiddenState();
			if (_deactivateOnHide)
			{
				base.gameObject.SetActive(value: false);
			}
		}
		else
		{
			// Hiding animates from the current alpha and position, so calling it mid-show reverses
			// smoothly.
			RestartAnimation(AnimateRoutine(0f, HiddenPosition(), _deactivateOnHide));
		}
	}

	/// <summary>
	/// _shownPosition is captured only once, so later changes to anchoredPosition made elsewhere
	/// are not picked up. A CanvasGroup is added if none exists.
	/// </summary>
	private void EnsureInitialized()
	{
		if (!_initialized)
		{
			_rect = (RectTransform)base.transform;
			_canvasGroup = GetComponent<CanvasGroup>();
			if (_canvasGroup == null)
			{
				_canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
			}
			_shownPosition = _rect.anchoredPosition;
			_initialized = true;
		}
	}

	private Vector2 HiddenPosition()
	{
		// Below is the default and also covers any unlisted value. A shown position of (0, 0) with
		// a distance of 80 hides at (0, -80).
		return _slideFrom switch
		{
			SlideFrom.Above => _shownPosition + Vector2.up * _distance, 
			SlideFrom.Left => _shownPosition + Vector2.left * _distance, 
			SlideFrom.Right => _shownPosition + Vector2.right * _distance, 
			_ => _shownPosition + Vector2.down * _distance, 
		};
	}

	private void ApplyHiddenState()
	{
		_canvasGroup.alpha = 0f;
		_rect.anchoredPosition = HiddenPosition();
	}

	private void RestartAnimation(IEnumerator routine)
	{
		if (_animation != null)
		{
			StopCoroutine(_animation);
		}
		_animation = StartCoroutine(routine);
	}

	private IEnumerator ShowRoutine()
	{
		ApplyHiddenState();
		if (_rebuildLayoutRoot != null)
		{
			// Waits one frame so content can settle before the layout is rebuilt and the reveal
			// starts.
			yield return null;
			LayoutRebuilder.ForceRebuildLayoutImmediate(_rebuildLayoutRoot);
		}
		yield return AnimateRoutine(1f, _shownPosition, deactivateOnFinish: false);
	}

	private IEnumerator AnimateRoutine(float targetAlpha, Vector2 targetPosition, bool deactivateOnFinish)
	{
		float startAlpha = _canvasGroup.alpha;
		Vector2 startPosition = _rect.anchoredPosition;
		float elapsed = 0f;
		while (elapsed < _duration)
		{
			// Time is added before easing, so the first frame already moves. The cubic ease-out
			// maps 0.5 to 1 - 0.5³ = 0.875. A duration of zero or less skips the loop and snaps to
			// the target.
			elapsed += DeltaTime;
			float eased = Mathf.Clamp01(elapsed / _duration);
			eased = 1f - (1f - eased) * (1f - eased) * (1f - eased);
			_canvasGroup.alpha = Mathf.LerpUnclamped(startAlpha, targetAlpha, eased);
			_rect.anchoredPosition = Vector2.LerpUnclamped(startPosition, targetPosition, eased);
			yield return null;
		}
		_canvasGroup.alpha = targetAlpha;
		_rect.anchoredPosition = targetPosition;
		_animation = null;
		// Deactivation happens only after the final alpha and position are written.
		if (deactivateOnFinish)
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
