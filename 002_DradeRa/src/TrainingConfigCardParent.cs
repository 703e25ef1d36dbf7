/*
 * Card holding one training's settings. SetTraining passes the training data to every active
 * BaseConfigurationItem below it. It then either sets up the difficulty slider or fixes the level
 * at 1 when the training has no levels.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingConfigCardParent : MonoBehaviour
{
    
    public Slider difficultySlider;
    
    protected TrainingConfigData _trainingConfigData;

    public virtual void SetTraining(TrainingConfigData trainingConfigData)
    {
        _trainingConfigData = trainingConfigData;
        InitializeConfigurationItems();

        if (trainingConfigData.trainingTitle.HasLevels)
        {
            if (difficultySlider == null)
            {
                
                return;
            }

            var sliderValue = trainingConfigData.level;
            // The maximum is set before the value, so the saved level is not clamped to an old
            // maximum. The value is set silently and onValueChanged is then invoked by hand, so
            // listeners run even when the value is unchanged.
            difficultySlider.maxValue = trainingConfigData.highestUnlockedLevel;
            difficultySlider.SetValueWithoutNotify(sliderValue);
            difficultySlider.onValueChanged.Invoke(sliderValue);
        }
        else
        {
            trainingConfigData.level = 1;
        }
    }

    private void InitializeConfigurationItems()
    {
        var configItems = GetComponentsInChildren<BaseConfigurationItem>();
        
        foreach (var item in configItems)
        {
            item.Initialize(_trainingConfigData);
        }
    }

    public virtual TrainingConfigData GetTraining()
    {
        return _trainingConfigData;
    }

    public void OnSliderLevelChanged(float newValue)
    {
        _trainingConfigData.level = (int) newValue;
    }
}
