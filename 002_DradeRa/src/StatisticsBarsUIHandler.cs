/*
 * Fills a layout with one performance slider per evaluated skill. The list is built on Start and
 * rebuilt whenever the player's performance data raises its update event, which is subscribed only
 * while this object is enabled. Each slider gets the skill's localized name, its current
 * percentage and the value from the player's earliest evaluation. That earliest value falls back
 * to 0 when the evaluation is missing, is the current one, or did not evaluate the skill.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsBarsUIHandler : MonoBehaviour
{
    [SerializeField]
    private PerformanceSlider _performanceSliderPrefab;
    [SerializeField]
    private Slider _performanceHistorySliderPrefab;
    [SerializeField]
    private Transform _layoutTransform;

    private void Start()
    {
        CreateStatisticsSliders();
    }

    private void OnEnable()
    {
        // Pairing this with the removal in OnDisable keeps a disabled or destroyed handler from
        // receiving update events.
        PlayerDB.userData.performance.OnPerformanceUpdated += CreateStatisticsSliders;
    }

    private void OnDisable()
    {
        PlayerDB.userData.performance.OnPerformanceUpdated -= CreateStatisticsSliders;
    }

    private void CreateStatisticsSliders()
    {
        // Existing sliders are removed first so that a rebuild does not add duplicates.
        foreach (Transform child in _layoutTransform)
            Destroy(child.gameObject);

        var skillsEvaluated = PlayerDB.userData.performance.GetSkillsEvaluated();
        foreach (var skill in skillsEvaluated)
        {
            CreatePerformanceSlider(skill);
        }

        // Forces the layout to recalculate now instead of waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(_layoutTransform as RectTransform);
    }


    private PerformanceSlider CreatePerformanceSlider(TrainingSkillV2 skill)
    {
        var newPerformanceSlider = Instantiate(_performanceSliderPrefab, _layoutTransform).GetComponent<PerformanceSlider>();
        // The instance is activated explicitly, so the prefab may be stored inactive.
        newPerformanceSlider.gameObject.SetActive(true);

        float firstPerformanceValue = GetFirstEvaluationValue(skill);
        float currentPerformanceValue = PlayerDB.userData.performance.GetSkillStatisticPercentage(skill);

        // The key is built from the skill's upper-cased name, so a skill named Aim reads
        // "COMMON.SKILL_AIM".
        var localizationKey = "COMMON.SKILL_" + skill.ToString().ToUpper();
        string localizedName = LocalizationManager.instance.GetLocalizedValue(localizationKey);

        newPerformanceSlider.Initialize(localizedName, currentPerformanceValue, firstPerformanceValue);

        return newPerformanceSlider;
    }

    /// <summary>
    /// Picks the evaluation with the smallest Timestamp and returns null in three cases: the
    /// history is empty, that evaluation is the one currently shown, or it lacks the skill.
    /// </summary>
    private PerformanceEvaluationRecord GetValidFirstSkillEvaluation(TrainingSkillV2 skill)
    {
        var evaluations = PlayerDB.userData.performance.GetPerformanceEvaluationHistory();
        var firstPerformance = evaluations.OrderBy(x => x.Timestamp).FirstOrDefault();

        if (firstPerformance == null)
        {
            Debug.Log($">>> First performance not found. User has a total of {evaluations.Count} Performances registered");
            return null;
        }

        if (firstPerformance.Evaluation.Id == PlayerDB.userData.performance.GetCurrentPerformanceId())
        {
            Debug.Log($">>> First performance is the same as the current performance displayed");
            return null;
        }

        if (!firstPerformance.Evaluation.IsSkillEvaluated(skill))
        {
            Debug.Log($">>> First performance doesn't have the skill to display: {skill}");
            return null;
        }

        return firstPerformance;
    }

    private float GetFirstEvaluationValue(TrainingSkillV2 skill)
    {
        var firstPerformance = GetValidFirstSkillEvaluation(skill);
        if (firstPerformance != null)
        {
            return firstPerformance.Evaluation.GetSkillStatisticPercentage(skill);
        }

        return 0;
    }
}
