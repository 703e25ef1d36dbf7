/*
 * Enables the CanvasGroup only while the toggle is off, so its settings apply to the off state
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(Toggle))]
public class ToggleAlpha : MonoBehaviour
{
    private CanvasGroup _canvasGroup;
    private Toggle _toggle;
    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggleAlpha);
    }

    private void Start()
    {
        // The listener only fires on changes, so the starting state is applied here by hand.
        OnToggleAlpha(_toggle.isOn);
    }

    public void OnToggleAlpha(bool isOn)
    {
        _canvasGroup.enabled = !isOn;
    }

}
