/*
 * List item showing a localized title and subtitle for its training data. Assigning data redraws
 * both texts, and while the item is enabled it redraws them on every language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingListItemToggle : MonoBehaviour
{
    public Text title;
    public Text subtitle;
    public Image icon;

    private TrainingConfigData _data;

    public TrainingConfigData data
    {
        get => _data;
        set
        {
            _data = value;

            SetTexts();
        }
    }

    private void OnEnable()
    {
        LocalizationManager.instance.OnChangeLanguage += SetTexts;
    }

    private void OnDisable()
    {
        LocalizationManager.instance.OnChangeLanguage -= SetTexts;
    }

    public void SetTexts()
    {
        // The keys are COMMON.TRAINING_ followed by the uppercased enum name: trainingKey for the
        // title and trainingTask for the subtitle.
        title.text = LocalizationManager.instance.GetLocalizedValue($"COMMON.TRAINING_{_data.trainingTitle.trainingKey.ToString().ToUpper()}");
        subtitle.text = LocalizationManager.instance.GetLocalizedValue($"COMMON.TRAINING_{_data.trainingTitle.trainingTask.ToString().ToUpper()}");
    }
}
