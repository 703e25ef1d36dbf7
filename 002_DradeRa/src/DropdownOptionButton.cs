using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button in a custom-dropdown list with a localized label.
/// </summary>
public class DropdownOptionButton : MonoBehaviour
{
    [SerializeField] private Toggle toggle;
    [SerializeField] private LocalizedTMP label;

    public Toggle Toggle => toggle;

    public void SetLabel(string localizationKey)
    {
        if (label != null)
            label.SetKey(localizationKey);
    }

    /// <summary>
    /// Sets the state without firing onValueChanged, so syncing the display does not re-trigger a
    /// selection.
    /// </summary>
    public void SetSelected(bool selected) => toggle.SetIsOnWithoutNotify(selected);
}
