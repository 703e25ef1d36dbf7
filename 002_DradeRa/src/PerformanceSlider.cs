using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that handles the two different states for the evaluation performance sliders.
/// A single evaluation score provides a slider that represents the evaluation score.
/// A comparison evaluation score provide a comparison with the first evaluation score.
/// </summary>
public class PerformanceSlider : MonoBehaviour
{
    private const float ANIMATION_DURATION = 0.75f;
    
    [Header("UI")] 
    [SerializeField] private TMP_Text _titleText;
    [SerializeField] private Slider _smallSlider;
    [SerializeField] private Slider _bigSlider;
    [SerializeField] private Image _firstPerformanceBackgroundImage;
    [SerializeField] private TMP_Text _variationText;
    [SerializeField] private SliderValueTextTMP _valueTextSliderListener;

    [Header("Sprites")] 
    [SerializeField] private Sprite _backgroundImprovementSprite;
    [SerializeField] private Sprite _backgroundDecreaseSprite;
    
    private void Awake()
    {
        // Both sliders use a 0–100 range and start from 0, so each animation grows from empty.
        ConfigureSlider(_smallSlider);
        ConfigureSlider(_bigSlider);
    }

    /// <summary>
    /// Initialize a performance slider.
    /// If only a single score is provided then create a single state slider otherwise
    /// create a comparison state slider.
    /// </summary>
    /// <param name="skillName">skill name to be displayed above the slider</param>
    /// <param name="currentEvaluationScore">last evaluation score out of 100</param>
    /// <param name="firstEvaluationScore">first performed evaluation score out of 100 (only usefull in comparison state)</param>
    public void Initialize(string skillName, float currentEvaluationScore, float firstEvaluationScore = 0)
    {
        _titleText.text = skillName;

        if (CanShowComparison(currentEvaluationScore, firstEvaluationScore))
        {
            GenerateComparisonSlider(currentEvaluationScore, firstEvaluationScore);
            return;
        }

        GenerateSingleSlider(currentEvaluationScore);
    }

    private static bool CanShowComparison(float currentEvaluationScore, float firstEvaluationScore)
    {
        // Comparison needs a non-zero first score and a non-zero current score; otherwise the
        // single slider is shown.
        return firstEvaluationScore > 0 && currentEvaluationScore != 0;
    }

    private void GenerateSingleSlider(float currentEvaluationScore)
    {
        // The value label follows only the small slider; in comparison mode it is not bound, so it
        // keeps whatever it was listening to before.
        _valueTextSliderListener.SetSliderToListen(_smallSlider);
        StartCoroutine(AnimateSlider(_smallSlider, currentEvaluationScore, ANIMATION_DURATION));
    }

    private void GenerateComparisonSlider(float currentEvaluationScore, float firstEvaluationScore)
    {
        _bigSlider.gameObject.SetActive(true);
        _firstPerformanceBackgroundImage.gameObject.SetActive(true);
        
        // The larger score goes on the big slider behind and the smaller on the small one in
        // front, so the gap between them shows the change.
        var valueToAnimateInBigSlider = Mathf.Max(firstEvaluationScore, currentEvaluationScore);
        var valueToAnimateInSmallSlider = Mathf.Min(firstEvaluationScore, currentEvaluationScore);
            
        var isImprovement = currentEvaluationScore >= firstEvaluationScore;
        _firstPerformanceBackgroundImage.sprite = isImprovement
            ? _backgroundImprovementSprite 
            : _backgroundDecreaseSprite;
            
        var variationScore = Mathf.Abs(currentEvaluationScore - firstEvaluationScore);
        var signToShow = isImprovement ? "+" : "-";
        _variationText.gameObject.SetActive(true);
        // Shows the absolute difference rounded to a whole number with a sign; first 60 and
        // current 72.4 gives "+12%".
        _variationText.text = $"{signToShow}{variationScore:0}%";
            
        TooltipFactory.CreateTooltip(_bigSlider, new TooltipConfiguration(), "", LocalizationManager.instance.GetLocalizedValue("COMMON.COMPARED_WITH_FIRST_PERFORMANCE"));
            
        StartCoroutine(AnimateSlider(_smallSlider, valueToAnimateInSmallSlider, ANIMATION_DURATION));
        StartCoroutine(AnimateSlider(_bigSlider, valueToAnimateInBigSlider, ANIMATION_DURATION));
    }

    private void OnDisable()
    {
        // Stops the animations when disabled; they do not resume on re-enable, so the sliders stay
        // wherever they stopped.
        StopAllCoroutines();
    }
    
    private static void ConfigureSlider(Slider slider)
    {
        slider.minValue = 0;
        slider.maxValue = 100;
        slider.value = 0;
    }
    
    private static IEnumerator AnimateSlider(Slider slider, float targetValue, float duration)
    {
        var startValue = slider.value;
        var t = 0f;
        var elapsedTime = 0f;
    
        // A duration of zero or less jumps straight to the target instead of dividing by zero.
        if (duration <= 0f)
        {
            slider.value = targetValue;
            yield break;
        }
    
        while (t < 1f)
        {
            elapsedTime += Time.deltaTime;
            t = elapsedTime / duration;
            slider.value = Mathf.Lerp(startValue, targetValue, Mathf.Clamp01(t));
            yield return null;
        }

        // Sets the exact target at the end to undo any overshoot from the last frame's time step.
        slider.value = targetValue;
    }
}
