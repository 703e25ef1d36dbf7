/*
 * Drives the heart toggle for the currently selected training card: picking a card stores its key,
 * and the toggle mirrors whether that key is a favourite. Clicks add or remove the key through the
 * shared favourites handler and play a short scale punch on the heart. Subscriptions to card
 * selection, favourites changes and subscription status are made in OnEnable and undone in
 * OnDisable, and each one ends in a state refresh.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class FavouriteToggle : MonoBehaviour
{
    [SerializeField] private Toggle _toggle;
    [SerializeField] private RectTransform _heartTransform;

    [Header("Animation")]
    [SerializeField] private float _punchDuration = 0.25f;

    // Scale multiplier over normalized time. Both curves start and end at 1
    // so the heart returns to its resting scale.
    [SerializeField] AnimationCurve _favouriteCurve = new AnimationCurve(
        new Keyframe(0.0f, 1.0f, 0f, 6f),
        new Keyframe(0.4f, 1.4f, 0f, 0f),
        new Keyframe(0.7f, 0.9f, 0f, 0f),
        new Keyframe(1.0f, 1.0f, 0f, 0f));
    [SerializeField] AnimationCurve _unfavouriteCurve = new AnimationCurve(
        new Keyframe(0.0f, 1.0f, 0f, -4f),
        new Keyframe(0.4f, 0.7f, 0f, 0f),
        new Keyframe(1.0f, 1.0f, 0f, 0f));

    private FavouritesHandler _favouritesHandler;
    private TrainingKey _currentKey;
    /// <summary>
    /// Stays false until the first card is selected; until then the toggle is kept off and
    /// non-interactive.
    /// </summary>
    private bool _hasKey;
    /// <summary>
    /// The punch animation that is running, kept so a new click can stop it before starting
    /// another.
    /// </summary>
    private Coroutine _punchRoutine;

    private void Awake()
    {
        if (_toggle == null)
        {
            TryGetComponent(out _toggle);
        }

        _favouritesHandler = FindObjectOfType<FavouritesHandler>();
    }

    private void OnEnable()
    {
        _toggle.onValueChanged.AddListener(HandleToggleChanged);
        TrainingCard.OnCardSelected += HandleCardSelected;

        if (_favouritesHandler != null)
        {
            _favouritesHandler.OnFavouritesChanged += RefreshState;
        }

        SubscriptionHandler.OnSubscriptionStatusChanged += OnSubscriptionStatusChanged;
        RefreshState();
    }

    void OnDisable()
    {
        _toggle.onValueChanged.RemoveListener(HandleToggleChanged);
        TrainingCard.OnCardSelected -= HandleCardSelected;

        if (_favouritesHandler != null)
        {
            _favouritesHandler.OnFavouritesChanged -= RefreshState;
        }

        SubscriptionHandler.OnSubscriptionStatusChanged -= OnSubscriptionStatusChanged;
    }

    // Triggered every time the user picks a different training card from the menu.
    void HandleCardSelected(TrainingConfigData configData)
    {
        _currentKey = configData.trainingTitle.trainingKey;
        _hasKey = true;
        RefreshState();
    }

    void OnSubscriptionStatusChanged(bool isValid)
    {
        RefreshState();
    }

    // Keeps the toggle in sync with both the favourites list and the subscription status.
    void RefreshState()
    {
        if (!_hasKey || _favouritesHandler == null || _favouritesHandler.Favourites == null)
        {
            _toggle.SetIsOnWithoutNotify(false);
            _toggle.interactable = false;
            return;
        }

        bool isFavourite = _favouritesHandler.Favourites.Contains(_currentKey);
        // SetIsOnWithoutNotify keeps refreshes from re-entering HandleToggleChanged, which would
        // add or remove the favourite again and replay the animation.
        _toggle.SetIsOnWithoutNotify(isFavourite);

        // Keeping favourited trainings interactive lets a user without a subscription still remove
        // them.
        bool hasValidSubscription = SubscriptionHandler.HasValidSubscription();
        bool isFreeTraining = TrainingStatus.IsTrainingFree(_currentKey);

        // Premium users can always interact. For non-premium users only free or already
        // favourited trainings stay interactive, everything else is disabled.
        _toggle.interactable = hasValidSubscription || isFreeTraining || isFavourite;
    }

    // Runs when the player clicks the toggle to add/remove a favourite and plays a little punch.
    void HandleToggleChanged(bool value)
    {
        if (!_hasKey || _favouritesHandler == null)
        {
            return;
        }

        // Adding or removing raises OnFavouritesChanged, which calls RefreshState and re-syncs the
        // toggle and its interactable state.
        if (value)
        {
            _favouritesHandler.AddFavourite(_currentKey);
        }
        else
        {
            _favouritesHandler.RemoveFavourite(_currentKey);
        }

        PlayPunch(value);
    }

    void PlayPunch(bool isFavouriting)
    {
        if (_heartTransform == null)
        {
            return;
        }

        if (_punchRoutine != null)
        {
            // Stopping the previous punch makes rapid clicks restart from the curve's start
            // instead of leaving two coroutines writing the scale.
            StopCoroutine(_punchRoutine);
        }

        _punchRoutine = StartCoroutine(PunchScale(isFavouriting ? _favouriteCurve : _unfavouriteCurve));
    }

    /// <summary>
    /// Samples the curve at elapsed time divided by duration each frame: with a 0.25 duration, 0.1
    /// seconds in gives 0.4, where the favourite curve reads 1.4. The scale is set to exactly one
    /// at the end because the last sampled frame usually falls short of the curve's end.
    /// </summary>
    IEnumerator PunchScale(AnimationCurve curve)
    {
        float time = 0f;
        while (time < _punchDuration)
        {
            float normalized = _punchDuration <= 0f ? 1f : time / _punchDuration;
            float scale = curve.Evaluate(normalized);
            _heartTransform.localScale = new Vector3(scale, scale, 1f);

            time += Time.deltaTime;
            yield return null;
        }

        _heartTransform.localScale = Vector3.one;
        _punchRoutine = null;
    }
}
