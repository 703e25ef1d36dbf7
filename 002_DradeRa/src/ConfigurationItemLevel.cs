/*
 * Slider for picking the training level, capped at the highest unlocked level. Single-level
 * trainings get no slider, and the tile removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigurationItemLevel : BaseConfigurationItem
{
    [SerializeField] private Slider _levelSlider;

    public override void Initialize(TrainingConfigData trainingConfigData)
    {
        base.Initialize(trainingConfigData);

        UpdateLevelSlider();
    }

    //----------------------------------------------------------------------
    
    private void UpdateLevelSlider()
    {
        if(_trainingConfigData.trainingTitle.Leveling != LevelingType.SingleLevel)
        {
            int level = _trainingConfigData.level;

            _levelSlider.maxValue = _trainingConfigData.highestUnlockedLevel;
            // The value is set silently and then onValueChanged is invoked by hand. This way
            // listeners receive the starting level once, even when it equals the slider's current
            // value and a plain set would raise no event.
            _levelSlider.SetValueWithoutNotify(level);
            _levelSlider.onValueChanged.Invoke(level);
        }
        else
        {
            Debug.LogError(">>>ConfigurationItemLevel: Training only has 1 level. Destroying ConfigurationItemLevel");
            Destroy(gameObject);
        }
    }

    public void OnLevelSliderChanged(float newValue)
    {
        // The float is truncated, so 3.9 becomes 3. A whole-number slider yields exact values.
        _trainingConfigData.SetLevel((int)newValue);
    }
}
