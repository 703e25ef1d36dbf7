/*
 * Reports UI clicks, and toggles turned on, through AnalyticsUg.UiClick with the inspector-set id;
 * an empty id only logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticUiEvent : MonoBehaviour
{
    [SerializeField] private string _analyticId = "";

    public void OnClick()
    {
        if (string.IsNullOrEmpty(_analyticId))
        {
            Debug.LogWarning(">>> AnalyticClick: '"+_analyticId+"' wrong id");
            return;
        }

        AnalyticsUg.UiClick(_analyticId);
    }
    
    public void OnToggle(bool isOn)
    {
        if (isOn)
            OnClick();
    }
}
