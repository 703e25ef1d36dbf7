using System.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animates the player's climb on one ranking. A runner copy of the player's row flies from the
/// start point to the row's slot while flyby rows slide past the other way. The list is blurred
/// while it moves fast, and a trail follows the runner. The runner shows the position and score
/// counting up as it goes. The real row stays hidden during the flight. On landing it gets a flash,
/// a shine, a punch and a gained-positions line.
///
/// The list content is moved by hand rather than scrolled, with the scroll rect disabled while
/// the climb runs.
///
/// Two kinds of climb:
/// - <see cref="PlayClimb"/>: the flight described above. <see cref="RankingClimb.Travel"/>
///   shapes the clock, and the duration grows with the number of rows flown.
/// - <see cref="PlayInPlace"/>: there is no published position to travel to. The score counts up
///   in place and then the row flashes in its tier color.
///
/// Holds no state apart from the running climb. Starting a new climb cancels the old one.
/// </summary>
public class RankingClimbAnimation : MonoBehaviour
{
	[SerializeField] private Color _accentColor = new Color(0.62f, 0.40f, 1f);    // #9E66FF
	[SerializeField] private float _holdBefore = 0.35f;                           // wait before the flight starts
	[SerializeField] private float _minDuration = 0.9f;
	[SerializeField] private float _maxDuration = 2.3f;
	[Tooltip("Rows the strip travels at most; a longer climb goes by at the same distance.")]
	[SerializeField] private int _maxRowsFlown = 40;
	[Tooltip("List speed, in units per second, at which the blur is full.")]
	[SerializeField] private float _fullBlurSpeed = 800f;
	[SerializeField] private float _runnerScale = 1.05f;                          // runner lift
	[SerializeField] private float _trailAlpha = 0.45f;
	[SerializeField] private float _trailRows = 3f;                               // trail behind the runner, in rows
	[SerializeField] private float _flashAlpha = 0.6f;
	[SerializeField] private float _flashDuration = 0.65f;
	[SerializeField] private float _landPunch = 0.03f;
	[SerializeField] private float _gainHold = 1.5f;                              // gained line on screen
	[SerializeField] private float _inPlaceDuration = 0.9f;                       // outdated-snapshot rise

	private const float SETTLE_ROWS = 1.5f;                                       // the strip is sharp inside this distance to the rest rows
	private const float SPEED_SAMPLE = 0.01f;                                     // how far past the clock the speed reads
	private const float GAIN_WIDTH = 46f;
	private const float GAIN_GAP = 4f;                                            // from the icon's edge
	private const float GAIN_RISE = 8f;                                           // the line's starting offset below its place
	private const float GAIN_FONT_SIZE = 15f;
	private const float GAIN_FADE_SECONDS = 0.25f;

	private RankingClimbRequest _request;
	private TaskCompletionSource<bool> _finished;
	private Sequence _sequence;

	private RectTransform _viewport;
	private RectTransform _flight;
	private RankingItem _runner;
	private Image _trail;                                                         // the climb's wake, behind the runner
	private readonly System.Collections.Generic.List<RankingItem> _flybyRows = new();
	private Vector2 _contentRest;
	private bool _scrollWasEnabled;
	private Vector3 _startPoint;                                                  // the start's center
	private Vector3 _slotPoint;                                                   // the row's destination center
	private float _distance;                                                      // rows flown, times the pitch
	private float _duration;
	private float _rowHeight;
	private float _pitch;                                                         // row height plus spacing
	private float _spacing;
	private int _gain;
	private int _rowsFlown;                                                       // whole rows flown, at least one

	/// <summary>
	/// Flies the player's row from the start point up to its new position.
	/// Completes when everything has finished, with the list's controls restored.
	/// </summary>
	public Task PlayClimb(RankingClimbRequest request)
	{
		Cancel();
		_request = request;
		_finished = new TaskCompletionSource<bool>();

		BuildFlight();

		float time = 0f;
		// The climb runs on unscaled time, so it plays while the game is paused. Linking kills it
		// with this object.
		_sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
		_sequence.AppendInterval(_holdBefore);
		_sequence.Append(DOTween.To(() => time, value => { time = value; Step(value); }, 1f, _duration)
			.SetEase(Ease.Linear));
		// The lift starts halfway through the hold and lasts one hold length, so it overlaps the
		// start of the flight.
		_sequence.Insert(_holdBefore * 0.5f, _runner.transform.DOScale(_runnerScale, _holdBefore).SetEase(Ease.OutCubic));
		// The runner scales back to normal over the last 30% of the flight, so it lands at row
		// size.
		_sequence.Insert(_holdBefore + _duration * 0.7f, _runner.transform.DOScale(1f, _duration * 0.3f).SetEase(Ease.InOutSine));
		_sequence.AppendCallback(Land);
		_sequence.AppendInterval(_flashDuration);
		_sequence.OnComplete(Finish);
		return _finished.Task;
	}

	/// <summary>
	/// Outdated snapshot: no published position to travel toward. The score counts up in the row,
	/// and then the row flashes in its tier color. Same contract as <see cref="PlayClimb"/>.
	/// </summary>
	public Task PlayInPlace(RankingClimbRequest request)
	{
		Cancel();
		_request = request;
		_finished = new TaskCompletionSource<bool>();

		int from = request.previous.score;
		int to = request.me.score;
		float time = 0f;

		// The starting score is written at once, so no frame shows the stale value before the
		// count begins.
		ShowScore(from, to, 0f);

		_sequence = DOTween.Sequence().SetUpdate(true).SetLink(gameObject);
		_sequence.Append(DOTween.To(() => time, value => { time = value; ShowScore(from, to, value); }, 1f, _inPlaceDuration)
			.SetEase(Ease.OutCubic));
		_sequence.AppendCallback(() => Flash(request.row));
		_sequence.AppendInterval(_flashDuration);
		_sequence.OnComplete(Finish);
		return _finished.Task;
	}

	/// <summary>
	/// Stops everything mid-flight and completes with the controls restored. Idempotent.
	/// </summary>
	public void Cancel()
	{
		// A null request means no climb is running. This makes repeat calls, and OnDestroy, do
		// nothing.
		if (_request == null)
		{
			return;
		}
		_sequence?.Kill();
		_sequence = null;
		RestoreList();
		DestroyParts();
		Complete();
	}

	private void OnDestroy() => Cancel();

	// ----- Flight -----

	private void BuildFlight()
	{
		RankingClimbRequest r = _request;
		_viewport = r.scrollRect.viewport != null ? r.scrollRect.viewport : (RectTransform)r.scrollRect.transform;

		// Disabled for the whole climb; restored on exit.
		_scrollWasEnabled = r.scrollRect.enabled;
		r.scrollRect.enabled = false;
		// The layout is rebuilt first so the row and content rects read below are current after
		// any entries that were just set.
		LayoutRebuilder.ForceRebuildLayoutImmediate(r.content);

		_contentRest = r.content.anchoredPosition;
		RectTransform rowRect = (RectTransform)r.row.transform;
		VerticalLayoutGroup layout = r.content.GetComponent<VerticalLayoutGroup>();
		_rowHeight = rowRect.rect.height;
		_spacing = layout != null ? layout.spacing : 0f;
		_pitch = _rowHeight + _spacing;

		// Positions are nullable and read with Value, so both the previous and the new entry must
		// carry one or this throws. The gain is previous minus new, so climbing from 12th to 3rd
		// gives 9.
		_gain = r.previous.position.Value - r.me.position.Value;
		// Clamping to at least one keeps the distance positive and the logarithm below at zero
		// rather than negative or undefined. A gain above the cap flies the same 40 rows.
		_rowsFlown = Mathf.Clamp(_gain, 1, _maxRowsFlown);
		_distance = _rowsFlown * _pitch;
		// The duration grows with the logarithm of the rows flown. One row gives the minimum of
		// 0.9 s. Ten rows give 0.9 + 1.4 × ln10/ln40 ≈ 0.9 + 1.4 × 0.62 ≈ 1.77 s. Forty or more
		// rows give 2.3 s.
		_duration = Mathf.Lerp(_minDuration, _maxDuration,
			Mathf.Log(_rowsFlown) / Mathf.Log(_maxRowsFlown));

		_startPoint = Center(r.start);
		_slotPoint = Center(rowRect);

		_flight = NewRect("ClimbFlight", _viewport);
		_flight.anchorMin = Vector2.zero;
		_flight.anchorMax = Vector2.one;
		_flight.offsetMin = _flight.offsetMax = Vector2.zero;
		_flight.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;

		BuildFlybyRows();
		BuildTrail();
		BuildRunner(rowRect);
		// The real row stays hidden until Land or Cancel calls RestoreList.
		r.row.SetHidden(true);
		// This places everything for progress 0 before the first tween frame, so nothing is drawn
		// at its prefab position.
		Step(0f);
	}

	/// <summary>A reusable pool of rows that slides past as the climb runs.</summary>
	private void BuildFlybyRows()
	{
		// The pool is enough rows to fill the viewport, plus two for the partial rows at the top
		// and bottom edges.
		int count = Mathf.CeilToInt(_viewport.rect.height / _pitch) + 2;
		for (int i = 0; i < count; i++)
		{
			RankingItem flyby = Instantiate(_request.itemPrefab, _flight).GetComponent<RankingItem>();
			RectTransform rect = (RectTransform)flyby.transform;
			rect.anchorMin = new Vector2(0f, 1f);
			rect.anchorMax = new Vector2(1f, 1f);
			rect.pivot = new Vector2(0.5f, 1f);
			rect.sizeDelta = new Vector2(0f, _rowHeight);
			flyby.SetFlyby();
			_flybyRows.Add(flyby);
		}
	}

	/// <summary>The wake behind the runner: a gradient image, tinted each frame.</summary>
	private void BuildTrail()
	{
		_trail = NewImage("ClimbTrail", _flight, Color.clear);
		_trail.gameObject.AddComponent<UIGradient>().Gradient = AlphaGradient(
			new GradientAlphaKey(1f, 0f),
			new GradientAlphaKey(0f, 1f));
		RectTransform rect = _trail.rectTransform;
		rect.anchorMin = new Vector2(0f, 1f);
		rect.anchorMax = new Vector2(1f, 1f);
		rect.pivot = new Vector2(0.5f, 1f);
		rect.sizeDelta = new Vector2(0f, _trailRows * _pitch);
	}

	private void BuildRunner(RectTransform row)
	{
		RankingClimbRequest r = _request;
		_runner = Instantiate(r.itemPrefab, r.overlay).GetComponent<RankingItem>();
		_runner.name = "ClimbRunner";
		_runner.transform.SetAsLastSibling();
		_runner.SetHidden(true);
		// The runner sits on the overlay above the list and must not swallow taps meant for the
		// list.
		_runner.GetComponent<CanvasGroup>().blocksRaycasts = false;

		RectTransform rect = (RectTransform)_runner.transform;
		rect.pivot = rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
		rect.sizeDelta = new Vector2(row.rect.width, _rowHeight);

		// Climbing starts from the snapshot's rank; the flight ends on the published one.
		LeaderBoardEntry start = new LeaderBoardEntry
		{
			position = r.previous.position,
			username = r.me.username,
			score = r.previous.score,
			championKey = r.me.championKey,
			isMe = true
		};
		_runner.SetValue(r.trainingTitle, start, r.championIcon);
		_runner.SetHighlighted();
		_runner.SetRunner(_accentColor, _holdBefore);
		_runner.PlayEnter(0);
	}

	// ----- Frame step -----

	private void Step(float time)
	{
		float progress = RankingClimb.Travel(time);
		// This is a finite-difference slope of the travel curve, converted to list units per
		// second and normalised by the full-blur speed. For example, 40 rows of 100 units over 2.3
		// s average about 1740 u/s, so against 800 the blur stays full for most of the flight.
		float speed = Mathf.Clamp01((RankingClimb.Travel(time + SPEED_SAMPLE) - progress) / SPEED_SAMPLE
			* _distance / _duration / _fullBlurSpeed);

		float scrolled = _distance * progress;
		// The content starts the whole distance above its rest and reaches exactly its rest when
		// progress is 1.
		_request.content.anchoredPosition = _contentRest + Vector2.up * (_distance - scrolled);
		PlaceFlybyRows(scrolled, speed);
		_runner.transform.position = Vector3.LerpUnclamped(_startPoint, _slotPoint, progress);
		PlaceTrail(speed);

		LeaderBoardEntry start = _request.previous;
		LeaderBoardEntry end = _request.me;
		// Mathf.Lerp clamps progress, so the rank and score shown never pass their end values. The
		// runner's position uses LerpUnclamped and can follow any overshoot in the curve.
		int position = Mathf.RoundToInt(Mathf.Lerp(start.position.Value, end.position.Value, progress));
		int score = Mathf.RoundToInt(Mathf.Lerp(start.score, end.score, progress));
		_runner.ShowRolling(position, _request.trainingTitle.ScoreRepresentationFunction(score));
	}

	private void PlaceFlybyRows(float scrolled, float blur)
	{
		float covered = _distance - scrolled;
		// This is the top of the list in flight space, moved by the distance still to cover. The
		// flyby rows line up with the real rows as the content moves.
		float listTop = _request.content.rect.height - _contentRest.y - covered + _spacing;

		// This skips the rows that lie wholly above the viewport, so the pool only fills rows that
		// can be seen.
		int first = Mathf.Max(0, Mathf.CeilToInt((-_rowHeight - listTop) / _pitch));
		// Settle is 0 at rest and reaches 1 once 1.5 rows remain to cover. The strip sharpens only
		// over the last stretch.
		float settle = Mathf.Clamp01(covered / (_pitch * SETTLE_ROWS));
		float visible = _viewport.rect.height;

		for (int i = 0; i < _flybyRows.Count; i++)
		{
			int index = first + i;
			float top = listTop + index * _pitch;
			RankingItem row = _flybyRows[i];

			// Only as many rows as were flown are shown, and only while they start inside the
			// viewport.
			bool show = index < _rowsFlown && top < visible;
			row.gameObject.SetActive(show);
			if (show)
			{
				((RectTransform)row.transform).anchoredPosition = new Vector2(0f, -top);
				row.SetBlur(blur, settle);
			}
		}
	}

	private void PlaceTrail(float blur)
	{
		// Runner height in flight space, measured from the flight's top edge.
		float runnerY = _flight.InverseTransformPoint(_runner.transform.position).y - _flight.rect.yMax;
		// The trail's top sits half a row below the runner's center, at the runner's lower edge,
		// and it extends three rows down.
		_trail.rectTransform.anchoredPosition = new Vector2(0f, runnerY - _rowHeight * 0.5f);

		Color color = _accentColor;
		// The trail shows only while the list moves fast and is invisible at rest.
		color.a = blur * _trailAlpha;
		_trail.color = color;
	}

	// ----- Landing -----

	private void Land()
	{
		RankingItem row = _request.row;

		// This must run while _flight is still set, because RestoreList only resets the content
		// and the scroll rect when a flight exists.
		RestoreList();
		Flash(row);
		row.PlayShine(0.1f);
		row.transform
			.DOPunchScale(Vector3.one * _landPunch, 0.45f, 5, 0.6f)
			.SetUpdate(true).SetLink(row.gameObject);
		ShowGain(row);

		Destroy(_runner.gameObject);
		_runner = null;
		// The flight is moved into a local so the fade can still destroy it. With _flight cleared,
		// DestroyParts in Finish leaves the fading strip alone.
		RectTransform flight = _flight;
		_flight = null;
		flight.GetComponent<CanvasGroup>().DOFade(0f, 0.3f)
			.SetUpdate(true).SetLink(flight.gameObject)
			.OnComplete(() => Destroy(flight.gameObject));

		// The flyby rows and the trail are children of the flight, so they go with its fade. Only
		// the references are dropped here.
		_flybyRows.Clear();
		_trail = null;
	}

	private void RestoreList()
	{
		RankingClimbRequest r = _request;
		if (r.row != null)
		{
			r.row.SetHidden(false);
		}
		if (_flight != null && r.content != null)
		{
			r.content.anchoredPosition = _contentRest;
		}
		if (_flight != null && r.scrollRect != null)
		{
			r.scrollRect.enabled = _scrollWasEnabled;
		}
	}

	/// <summary>
	/// Podium ranks use their own color. Every other rank falls back to the accent.
	/// </summary>
	private Color TierColor(RankingItem row) =>
		row.TryGetPodiumColor(_request.me.position, out Color color) ? color : _accentColor;

	/// <summary>A tier-colored band over the row that grows and fades out.</summary>
	private void Flash(RankingItem row)
	{
		Color tier = TierColor(row);

		Image flash = NewImage("ClimbFlash", _request.overlay, tier);
		flash.transform.SetAsLastSibling();
		UIGradient gradient = flash.gameObject.AddComponent<UIGradient>();
		gradient.Angle = 0f;
		gradient.Gradient = AlphaGradient(
			new GradientAlphaKey(1f, 0f),
			new GradientAlphaKey(0.4f, 0.6f),
			new GradientAlphaKey(0.1f, 1f));

		RectTransform rowRect = (RectTransform)row.transform;
		RectTransform rect = flash.rectTransform;
		rect.pivot = rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
		// The band starts 6 units taller than the row and grows by 14 more as it fades.
		rect.sizeDelta = new Vector2(rowRect.rect.width, rowRect.rect.height + 6f);
		rect.position = Center(rowRect);

		Color faded = tier;
		faded.a = 0f;
		tier.a = _flashAlpha;
		flash.color = tier;

		flash.DOColor(faded, _flashDuration)
			.SetEase(Ease.OutCubic).SetUpdate(true).SetLink(flash.gameObject)
			.OnComplete(() => Destroy(flash.gameObject));
		rect.DOSizeDelta(rect.sizeDelta + Vector2.up * 14f, _flashDuration)
			.SetEase(Ease.OutCubic).SetUpdate(true).SetLink(flash.gameObject);
	}

	/// <summary>
	/// "+N" positions gained, in the tier color, placed left of the row's icon. The line slides up
	/// and fades in, holds, then fades out and is destroyed.
	/// </summary>
	private void ShowGain(RankingItem row)
	{
		TMP_Text gain = Instantiate(row.orderTMP, row.transform);
		gain.name = "ClimbGain";
		gain.text = "+" + _gain;
		gain.fontSize = GAIN_FONT_SIZE;
		gain.alignment = TextAlignmentOptions.MidlineRight;
		gain.color = TierColor(row);
		gain.alpha = 0f;

		RectTransform rect = gain.rectTransform;
		// The label's right edge sits 4 units left of the icon's anchored x. It relies on sharing
		// the icon's anchoring, since it is copied from the order text.
		float left = row.iconImage.rectTransform.anchoredPosition.x - GAIN_WIDTH - GAIN_GAP;
		rect.sizeDelta = new Vector2(GAIN_WIDTH, rect.sizeDelta.y);
		rect.anchoredPosition = new Vector2(left, -GAIN_RISE);

		Sequence sequence = DOTween.Sequence().SetUpdate(true).SetLink(gain.gameObject);
		sequence.Append(rect.DOAnchorPosY(0f, 0.4f).SetEase(Ease.OutBack));
		sequence.Join(DOTween.To(() => gain.alpha, alpha => gain.alpha = alpha, 1f, GAIN_FADE_SECONDS));
		sequence.AppendInterval(_gainHold);
		sequence.Append(DOTween.To(() => gain.alpha, alpha => gain.alpha = alpha, 0f, GAIN_FADE_SECONDS));
		sequence.OnComplete(() => Destroy(gain.gameObject));
	}

	// ----- In place (outdated snapshot) -----

	private void ShowScore(int from, int to, float time)
	{
		int value = Mathf.RoundToInt(Mathf.Lerp(from, to, time));
		_request.row.ShowScore(_request.trainingTitle.ScoreRepresentationFunction(value));
	}

	// ----- Completion -----

	private void Finish()
	{
		_sequence = null;
		DestroyParts();
		Complete();
	}

	private void Complete()
	{
		// State is cleared before the result is set. A continuation that starts a new climb at
		// once then finds no leftover request or task.
		TaskCompletionSource<bool> finished = _finished;
		_finished = null;
		_request = null;
		finished.TrySetResult(true);
	}

	private void DestroyParts()
	{
		if (_runner)
		{
			Destroy(_runner.gameObject);
		}
		if (_flight)
		{
			Destroy(_flight.gameObject);
		}
		_runner = null;
		_flight = null;
		_trail = null;
		_flybyRows.Clear();
	}

	// ----- Helpers -----

	private static Vector3 Center(RectTransform rect) => rect.TransformPoint(rect.rect.center);

	private static RectTransform NewRect(string name, Transform parent)
	{
		RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
		rect.gameObject.layer = parent.gameObject.layer;
		rect.SetParent(parent, false);
		return rect;
	}

	private static Image NewImage(string name, Transform parent, Color color)
	{
		Image image = NewRect(name, parent).gameObject.AddComponent<Image>();
		image.color = color;
		image.raycastTarget = false;
		return image;
	}

	private static Gradient AlphaGradient(params GradientAlphaKey[] alphas)
	{
		Gradient gradient = new Gradient();
		gradient.SetKeys(new[]
		{
			new GradientColorKey(Color.white, 0f),
			new GradientColorKey(Color.white, 1f)
		}, alphas);
		return gradient;
	}
}
