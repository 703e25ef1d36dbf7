/*
 * Toggle row for one kind of training. The title is localized once at Start, and the toggle shows
 * as on whenever TrainingInstances is nonzero, refreshed on enable and on each assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingModalityData : MonoBehaviour
{
    [Header("Customizable")]
    public TrainingKey trainingKey;
    [Header("Only references")]
    public Text title;
    public Toggle toggle;
    public Image icon;

    private uint _trainingInstances;

    private void Start()
    {
        UpdateTitleText();
    }

    private void OnEnable()
    {
        UpdateToggleGraphic();
    }

    public uint TrainingInstances
    {
        get => _trainingInstances;
        set
        {
            _trainingInstances = value;
            UpdateToggleGraphic();
        }
    }

    private void UpdateToggleGraphic()
    {
        if (_trainingInstances == 0)
        {
            // SetIsOnWithoutNotify changes the toggle state without firing onValueChanged
            // listeners.
            toggle.SetIsOnWithoutNotify(false);
        }
        else
        {
            toggle.SetIsOnWithoutNotify(true);
        }
    }

    private void UpdateTitleText()
    {
        // The whole lookup result is uppercased. It is set only at Start, so a language change
        // does not refresh it.
        title.text = LocalizationManager.instance.GetLocalizedValue($"COMMON.TRAINING_{trainingKey.ToString().ToUpper()}").ToUpper();
    }
}
