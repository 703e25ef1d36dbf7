/*
 * Colours a text to match a toggle's on or off state. It updates on value changes, on
 * MenuItemToggle visual updates, and once in Start for the initial state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ToggleTMPColor : MonoBehaviour
{
    [SerializeField] private TMP_Text _text;
    [SerializeField] private Color _onColor;
    [SerializeField] private Color _offColor;
    [SerializeField]private Toggle _toggle;
    private bool _lastIsOn;

    private void Awake()
    {
        _toggle.onValueChanged.AddListener(SetColor);
        if (_toggle is MenuItemToggle menuItemToggle)
            menuItemToggle.OnVisualUpdate += SetColor;
    }

    void Start()
    {
        SetColor(_toggle.isOn);
    }

    public void SetColor(bool isOn)
    {
        _text.color = isOn ? _onColor : _offColor;
    }
}
