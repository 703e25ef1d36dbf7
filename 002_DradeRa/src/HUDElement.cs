/*
 * Shows one score value under a localized abbreviation header. When animateOnChange is set, each
 * changed value plays a scale pop. The header comes from the score type and is refreshed on enable
 * and on each language change while enabled. A change arriving during a running pop raises the
 * next peak, up to a cap, and a change after the pop ends starts from the base peak again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;

public class HUDElement : MonoBehaviour
{
    public ScoreType scoreType;
    [SerializeField] private TextMeshProUGUI elementText;
    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] [Header("Animation Settings")] private bool animateOnChange = false;
    [SerializeField] private float animationDuration = 0.15f;
    [SerializeField] private float animationScale = 1.3f;
    [SerializeField] private float stackingAmount = 0.2f;
    [SerializeField] private float maxStacking = 1f;

    public RectTransform rectTransform { get; private set; }
    private Coroutine _animationCoroutine;
    private Vector3 _originalScale;
    private float _currentStacking = 0f;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        if (elementText != null)
        {
            // Captured once, so every animation returns the text to its authored scale.
            _originalScale = elementText.transform.localScale;
        }
    }

    void OnEnable()
    {
        UpdateLocalization();
        if (LocalizationManager.instance != null)
            LocalizationManager.instance.OnChangeLanguage += UpdateLocalization;
    }

    void OnDisable()
    {
        if (LocalizationManager.instance != null)
            LocalizationManager.instance.OnChangeLanguage -= UpdateLocalization;
    }
    
    private void UpdateLocalization()
    {
        if (headerText != null)
        {
            // The key is the enum name upper-cased, so a value named Damage gives
            // TRAINING_SCORE_ABBREVIATION_DAMAGE.
            string key = "TRAINING_SCORE_ABBREVIATION_" + scoreType.ToString().ToUpper();
            headerText.text = LocalizationManager.instance.GetLocalizedValue(key);
        }
    }

    public void SetValue(string value)
    {
        if (elementText.text == value)
        {
            // Unchanged text returns early, so setting the same value again never starts an
            // animation.
            return;
        }

        elementText.text = value;

        if (animateOnChange && elementText != null)
        {
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
                // With the default settings, quick successive changes peak at scales 1.3, 1.5, 1.7
                // and so on, held at 2.3 once stacking reaches maxStacking 1.
                _currentStacking = Mathf.Min(_currentStacking + stackingAmount, maxStacking);
            }
            else
            {
                _currentStacking = 0f;
            }

            _animationCoroutine = StartCoroutine(AnimateTextChange());
        }
    }

    private IEnumerator AnimateTextChange()
    {
        float elapsed = 0f;
        // Starting from the current scale lets an interrupted pop continue from where it was
        // instead of snapping back.
        Vector3 startScale = GetCurrentScale();
        Vector3 targetScale = _originalScale * (animationScale + _currentStacking);

        // Each half lasts half the duration, 0.075s with the default 0.15s; Vector3.Lerp clamps t,
        // so an overshooting last frame stays at the target.
        while (elapsed < animationDuration / 2f)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / (animationDuration / 2f);
            elementText.transform.localScale = Vector3.Lerp(startScale, targetScale, t);
            yield return null;
        }

        elapsed = 0f;
        while (elapsed < animationDuration / 2f)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / (animationDuration / 2f);
            elementText.transform.localScale = Vector3.Lerp(targetScale, _originalScale, t);
            yield return null;
        }

        elementText.transform.localScale = _originalScale;
        // Clearing the handle marks the pop as finished, so the next change resets stacking to
        // zero.
        _animationCoroutine = null;
    }
    
    private Vector3 GetCurrentScale()
    {
        return elementText != null ? elementText.transform.localScale : Vector3.one;
    }
}
