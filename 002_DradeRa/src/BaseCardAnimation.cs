/*
 * Drives one card's hover and show/hide animations. Pointer enter and exit restart two coroutines:
 * one lerps the main RectTransform's sizeDelta and the local scales of extra elements, and the
 * other cross-fades two sets of canvas groups in opposite directions. Awake caches the starting
 * sizes and scales, and every later target is computed from that cache. SetActiveWithTransition is
 * a separate async flip about the Y axis that hides and re-shows the card, with the Button kept
 * non-interactable throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BaseCardAnimation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Settings")]
    [SerializeField] private float _animationDuration = 1.0f;
    /// <summary>
    /// The expanded sizeDelta is the cached size times this value. For example, 200x300 at 1.5
    /// becomes 300x450.
    /// </summary>
    [SerializeField] private float _sizeMultiplication = 1.5f;
    /// <summary>
    /// Evaluated at normalized time 0..1 with LerpUnclamped, so curve values above 1 overshoot the
    /// target. Evaluate is called without a null check, so both curves must be assigned.
    /// </summary>
    [SerializeField] private AnimationCurve _expandAnimationCurve;
    [SerializeField] private AnimationCurve _shrinkAnimationCurve;

    [Header("Visual Elements (Size)")]
    [SerializeField] private bool _forceFullStretchAnchorsOnAwake = true;
    /// <summary>
    /// These elements are animated through localScale, not sizeDelta, and each uses its own
    /// multiplier.
    /// </summary>
    [SerializeField] private List<AnimatedElementData> _additionalAnimatedElements = new List<AnimatedElementData>();

    [Header("Visual Elements (Alpha)")]
    [SerializeField] private CanvasGroup _hiddenElementsCanvasGroup;
    /// <summary>
    /// These groups fade the opposite way: towards 0 on hover and back towards 1 on exit.
    /// </summary>
    [SerializeField] private List<CanvasGroup> _elementsToHideOnExpand = new List<CanvasGroup>();

    [Header("Transition")]
    [SerializeField] private RectTransform _rectTransformToModify;
    /// <summary>
    /// Split in half: the first half rotates the card to edge-on and the second half rotates it
    /// back.
    /// </summary>
    [SerializeField] private float _transitionDuration;
    [SerializeField] private AnimationCurve _transitionInAnimationCurve;
    [SerializeField] private AnimationCurve _transitionOutAnimationCurve;

    private Vector2 _targetSize = new Vector2(2f, 2f);
    /// <summary>
    /// Overwritten in Awake. It is the fixed base for every expand and shrink target, so later
    /// changes to the rect's size do not move those targets.
    /// </summary>
    private Vector2 _initialSize = new Vector2(1.5f, 1.5f);

    /// <summary>
    /// Taken from this GameObject. SetActiveWithTransition writes its interactable flag, so a
    /// Button must be present.
    /// </summary>
    private Button _interactableElement;

    // Cache initial values
    private Dictionary<RectTransform, Vector3> _additionalInitialSizes = new Dictionary<RectTransform, Vector3>();

    /// <summary>
    /// Handles kept so that a new hover state can stop the animation still running before starting
    /// its own.
    /// </summary>
    private Coroutine _sizeCoroutine;
    private Coroutine _alphaCoroutine;

    //When we perform spawn and animations, it sets the interactable off

    private bool _isTransitioning;

    private void Awake()
    {
        if (_rectTransformToModify == null)
        {
            _rectTransformToModify = GetComponent<RectTransform>();
        }

        _interactableElement = GetComponent<Button>();

        // Runs before the anchors are changed, so the cached sizeDelta is the one read under the
        // original anchors.
        CalculateSizes();

        if (_forceFullStretchAnchorsOnAwake)
        {
            _rectTransformToModify.anchorMin = new Vector2(0, 0);
            _rectTransformToModify.anchorMax = new Vector2(1, 1);
            _rectTransformToModify.pivot = new Vector2(0.5f, 0.5f);
        }
    }

    /// <summary>
    /// Stopping the running coroutines first leaves only one writer per property. The new ones
    /// start from the current values, so reversing mid-animation continues from where the card is.
    /// </summary>
    public void OnHoverCard()
    {
        if (_sizeCoroutine != null)
        {
            StopCoroutine(_sizeCoroutine);
        }
        _sizeCoroutine = StartSizeGrowthCoroutine();

        if (_alphaCoroutine != null)
        {
            StopCoroutine(_alphaCoroutine);
        }
        _alphaCoroutine = StartCoroutine(StartAlphaLerp(1.0f, 0.0f));
    }

    public void OnExitHover()
    {
        if (_sizeCoroutine != null)
        {
            StopCoroutine(_sizeCoroutine);
        }
        _sizeCoroutine = StartSizeReduce();

        if (_alphaCoroutine != null)
        {
            StopCoroutine(_alphaCoroutine);
        }
        _alphaCoroutine = StartCoroutine(StartAlphaLerp(0.0f, 1.0f));
    }

    /// <summary>
    /// Null entries are skipped. A RectTransform listed twice collapses into one key holding its
    /// single scale.
    /// </summary>
    private void CalculateSizes()
    {
        _initialSize = _rectTransformToModify.sizeDelta;
        _targetSize = _rectTransformToModify.sizeDelta * _sizeMultiplication;

        _additionalInitialSizes.Clear();
        foreach (var element in _additionalAnimatedElements)
        {
            if (element.rectTransform != null)
            {
                _additionalInitialSizes[element.rectTransform] = element.rectTransform.localScale;
            }
        }
    }

    #region SizeAnimation
    private Coroutine StartSizeGrowthCoroutine()
    {
        return StartCoroutine(StartSizeLerp(isExpanding: true, curve: _expandAnimationCurve));
    }

    private Coroutine StartSizeReduce()
    {
        return StartCoroutine(StartSizeLerp(isExpanding: false, curve: _shrinkAnimationCurve));
    }

    /// <summary>
    /// Start values come from the current state, not the cache, so an interrupted animation resumes
    /// smoothly. Example: with a 100x100 card and a multiplier of 1.5, exiting at 125x125 shrinks
    /// from 125 to 100 over the full duration.
    /// </summary>
    private IEnumerator StartSizeLerp(bool isExpanding, AnimationCurve curve)
    {
        float timeElapsed = 0.0f;

        Vector2 mainInitialDelta = _rectTransformToModify.sizeDelta;
        Vector2 mainTargetDelta = isExpanding ? _initialSize * _sizeMultiplication : _initialSize;

        Dictionary<RectTransform, Vector3> currentScales = new Dictionary<RectTransform, Vector3>();
        foreach (var element in _additionalAnimatedElements)
        {
            if (element.rectTransform != null)
            {
                currentScales[element.rectTransform] = element.rectTransform.localScale;
            }
        }

        while (timeElapsed < _animationDuration)
        {
            // rawTime stays below 1 inside the loop, because the last frame never reaches the end.
            // That is why the exact targets are written after the loop.
            float rawTime = timeElapsed / _animationDuration;
            float curveValue = curve.Evaluate(rawTime);

            _rectTransformToModify.sizeDelta = Vector2.LerpUnclamped(mainInitialDelta, mainTargetDelta, curveValue);

            foreach (var element in _additionalAnimatedElements)
            {
                if (element.rectTransform != null && _additionalInitialSizes.ContainsKey(element.rectTransform)
                    && currentScales.ContainsKey(element.rectTransform))
                {
                    // Shrinking returns each element to its cached scale times 1.
                    float targetMultiplier = isExpanding ? element.sizeMultiplier : 1.0f;
                    Vector3 extraTargetScale = _additionalInitialSizes[element.rectTransform] * targetMultiplier;
                    element.rectTransform.localScale = Vector3.LerpUnclamped(currentScales[element.rectTransform], extraTargetScale, curveValue);
                }
            }

            // Uses scaled time, so with Time.timeScale at zero the animation does not advance.
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        _rectTransformToModify.sizeDelta = mainTargetDelta;
        foreach (var element in _additionalAnimatedElements)
        {
            if (element.rectTransform != null && _additionalInitialSizes.ContainsKey(element.rectTransform))
            {
                float exactTargetMultiplier = isExpanding ? element.sizeMultiplier : 1.0f;
                element.rectTransform.localScale = _additionalInitialSizes[element.rectTransform] * exactTargetMultiplier;
            }
        }
    }
    #endregion SizeAnimation

    #region AlphaAnimation

    /// <summary>
    /// Uses Mathf.Lerp on plain linear time, so alpha is clamped and no curve applies. Both fades
    /// share _animationDuration with the size animation.
    /// </summary>
    private IEnumerator StartAlphaLerp(float existingGroupTarget, float hideOnExpandTarget)
    {
        float timeElapsed = 0.0f;

        float startAlphaExisting = _hiddenElementsCanvasGroup != null ? _hiddenElementsCanvasGroup.alpha : 0f;

        // Kept index-aligned with _elementsToHideOnExpand. Null groups get a placeholder 0 so the
        // later indices still match.
        List<float> startAlphasHide = new List<float>();
        foreach (var group in _elementsToHideOnExpand)
        {
            if (group != null)
                startAlphasHide.Add(group.alpha);
            else
                startAlphasHide.Add(0f);
        }

        while (timeElapsed < _animationDuration)
        {
            float t = timeElapsed / _animationDuration;

            if (_hiddenElementsCanvasGroup != null)
            {
                _hiddenElementsCanvasGroup.alpha = Mathf.Lerp(startAlphaExisting, existingGroupTarget, t);
            }

            for (int i = 0; i < _elementsToHideOnExpand.Count; i++)
            {
                if (_elementsToHideOnExpand[i] != null)
                {
                    _elementsToHideOnExpand[i].alpha = Mathf.Lerp(startAlphasHide[i], hideOnExpandTarget, t);
                }
            }

            timeElapsed += Time.deltaTime;
            yield return null;
        }

        // Snaps to the exact targets because the loop stops short of t = 1.
        if (_hiddenElementsCanvasGroup != null)
        {
            _hiddenElementsCanvasGroup.alpha = existingGroupTarget;
        }

        foreach (var group in _elementsToHideOnExpand)
        {
            if (group != null)
            {
                group.alpha = hideOnExpandTarget;
            }
        }
    }
    #endregion AlphaAnimation

    #region Event Interface Methods
    /// <summary>
    /// Called by the EventSystem. This needs an EventSystem in the scene and a raycast target on
    /// the card.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        OnHoverCard();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnExitHover();
    }
    #endregion


    /// <summary>
    /// The card turns 0 to 90 degrees, which leaves it edge-on, and is then deactivated. If
    /// isActive is true, it is reactivated and turns 90 back to 0. When hidden, it stays at 90,
    /// which is where the next show starts from.
    /// </summary>
    public async Task SetActiveWithTransition(bool isActive)
    {
        if (_isTransitioning)
        {
            return;
        }
        _isTransitioning = true;
        _interactableElement.interactable = false;
        float halfTransitionDuration = _transitionDuration / 2.0f;

        if (_rectTransformToModify.gameObject.activeSelf)
        {
            await RotateAsync(0, 90, halfTransitionDuration, _transitionInAnimationCurve);
            _rectTransformToModify.gameObject.SetActive(false);
        }
        else
        {
            // An already hidden card waits half the duration instead, so showing takes the same
            // total time. Example: with 0.6 s, this waits 300 ms after truncation to int.
            await Task.Delay((int)(halfTransitionDuration * 1000));
        }

        if (isActive)
        {
            _rectTransformToModify.gameObject.SetActive(true);
            await RotateAsync(90, 0, halfTransitionDuration, _transitionOutAnimationCurve);
        }

        // Restored even when the call only hid the card.
        _interactableElement.interactable = true;
        _isTransitioning = false;
    }


    /// <summary>
    /// The lerped angle is written into the Y component, while X and Z are kept. Mathf.Lerp clamps,
    /// so curve values above 1 do not overshoot here. Task.Yield resumes the loop on later frames,
    /// with Time.deltaTime advancing time.
    /// </summary>
    private async Task RotateAsync(float from, float to, float duration, AnimationCurve animationCurve)
    {
        float timeElapsed = 0.0f;

        while (timeElapsed < duration)
        {
            float rawTime = timeElapsed / duration;
            float curveTime = animationCurve.Evaluate(rawTime);

            float newZRotation = Mathf.Lerp(from, to, curveTime);
            _rectTransformToModify.localEulerAngles = new Vector3(
                _rectTransformToModify.localEulerAngles.x,
                newZRotation,
                _rectTransformToModify.localEulerAngles.z
            );

            timeElapsed += Time.deltaTime;

            await Task.Yield();
        }

        // Snaps to the exact end angle, since the loop ends before time reaches 1.
        _rectTransformToModify.localEulerAngles = new Vector3(
            _rectTransformToModify.localEulerAngles.x,
            to,
            _rectTransformToModify.localEulerAngles.z
        );
    }


    /// <summary>
    /// Entries with a null rectTransform are ignored. On expand, sizeMultiplier scales the cached
    /// localScale.
    /// </summary>
    [Serializable]
    public struct AnimatedElementData
    {
        public RectTransform rectTransform;
        public float sizeMultiplier;
    }
}
