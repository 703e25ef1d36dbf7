/*
 * Holds the name field of a save-creation form. It exposes the trimmed name and raises OnBack when
 * the back button is clicked. The error popup appears only after a failed ValidateName call, and
 * any edit to the field or a SetName call hides it again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomSaveCreatePanel : MonoBehaviour
{
    public event Action OnBack;

    [SerializeField] private TMP_InputField _nameInput;
    [SerializeField] private Button _backButton;
    [SerializeField, Tooltip("Error popup shown next to the title when the name is missing. Hidden by default.")] private GameObject _nameError;

    /// <summary>
    /// A name made only of spaces trims to empty, so ValidateName rejects it.
    /// </summary>
    public string Name => _nameInput != null ? _nameInput.text.Trim() : "";

    private void Awake()
    {
        if (_backButton != null)
            _backButton.onClick.AddListener(() => OnBack?.Invoke());

        if (_nameInput != null)
            _nameInput.onValueChanged.AddListener(_ => ClearError());

        ClearError();
    }

    public void SetName(string name)
    {
        if (_nameInput != null) _nameInput.text = name ?? "";
        ClearError();
    }

    /// <returns>True if the name is non-empty; otherwise shows the error popup and returns false.</returns>
    public bool ValidateName()
    {
        bool valid = !string.IsNullOrEmpty(Name);
        if (_nameError != null) _nameError.SetActive(!valid);
        return valid;
    }

    public void ClearError()
    {
        if (_nameError != null) _nameError.SetActive(false);
    }
}
