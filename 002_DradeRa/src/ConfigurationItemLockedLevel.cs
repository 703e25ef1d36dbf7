/*
 * Read-only level display for trainings whose level cannot be changed. It shows the level as text,
 * fills the slider, and picks a tooltip explaining why the level is locked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfigurationItemLockedLevel : BaseConfigurationItem
{
    private const string ROUTINE_AUTOMATIC_LEVEL_LOCKED_TOOLTIP_KEY = "TRAINING_CONFIG.ROUTINES_DIFFICULTY_LEVEL_TOOLTIP";
    private const string LEVEL_LOCKED_TOOLTIP_KEY = "TRAINING_CONFIG.DIFFICULTY_LEVEL_LOCKED";

    [SerializeField]
    private TMP_Text _levelText;

    [SerializeField]
    private Slider _levelSlider;

    [SerializeField]
    private TooltipTrigger _tooltipTrigger;
    
    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        base.Initialize(trainingConfigData);

        _levelText.text = trainingConfigData.level.ToString();
        // Survival trainings show the slider at 10, while the text still shows the actual level.
        _levelSlider.SetValueWithoutNotify(EasingUtil.IsSurvival(trainingConfigData.trainingTitle.trainingKey) ? 10 : trainingConfigData.level);
        
        // Weekly-routine trainings get the routine tooltip key; every other source gets the
        // generic locked key.
        _tooltipTrigger.SetTooltipDescription(trainingConfigData.trainingSource == TrainingSource.WeeklyRoutine ? ROUTINE_AUTOMATIC_LEVEL_LOCKED_TOOLTIP_KEY : LEVEL_LOCKED_TOOLTIP_KEY);
    }
}
