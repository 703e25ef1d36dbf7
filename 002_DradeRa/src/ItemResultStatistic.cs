/*
 * Shows one statistic row: statName is a localization key looked up through LocalizationManager,
 * while result and icon are shown as given.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ItemResultStatistic : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI _title;
    [SerializeField] TextMeshProUGUI _result;
    [SerializeField] Image _icon;
    public void SetStatData(string statName, string result, Sprite icon)
    {
        _title.text = LocalizationManager.instance.GetLocalizedValue(statName);
        _result.text = result;
        _icon.sprite = icon;
    }
}
