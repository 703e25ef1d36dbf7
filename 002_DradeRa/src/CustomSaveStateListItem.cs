using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A single saved-state row: the name as the prominent title with the author below and a task-mode tag on the
/// left. Used for both the player's own saves and the community feed, which differ
/// only in which buttons they show: <c>Initialize</c> takes optional action callbacks — a row shows an action
/// button only if its callback is non-null, so passing nulls hides it (and a community row passes an author).
/// </summary>
public class CustomSaveStateListItem : MonoBehaviour
{
    /// <summary>
    /// Rows come from a shared prefab and can be initialized again, so each button's listeners are
    /// cleared before new ones are added.
    /// </summary>
    [SerializeField] private TMP_Text _title;           // state/file name — the row's prominent title
    [SerializeField] private TMP_Text _author;          // smaller footer text below the title (hidden when empty)
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _settingsButton;    // own saves only
    [SerializeField] private Button _deleteButton;      // own saves only
    [SerializeField] private Color _trainingColor = new Color(0.36f, 0.77f, 0.48f);
    [SerializeField] private Color _survivalColor = new Color(0.88f, 0.54f, 0.24f);
    [Header("Task mode styling")]
    [SerializeField] private Image _leftHighlight;      // colored strip spanning the item's left side
    [SerializeField] private Image _typeLabelBackground;// colored background of the task-mode tag
    [SerializeField] private TMP_Text _typeLabelText;    // the task-mode tag's text

    private CustomSaveState _state;

    public CustomSaveState State => _state;

    /// <param name="onSettings">
    /// Null hides the settings button (community rows).
    /// </param>
    public void Initialize(CustomSaveState state, Action<CustomSaveStateListItem> onPlay,
                           Action<CustomSaveStateListItem> onSettings = null, Action<CustomSaveStateListItem> onDelete = null,
                           string author = null)
    {
        _state = state;

        if (_title != null) _title.text = state.name;
        if (_author != null)
        {
            bool hasAuthor = !string.IsNullOrEmpty(author);
            _author.gameObject.SetActive(hasAuthor);
            if (hasAuthor) _author.text = author;
        }
        ApplyTaskModeStyling(state.taskMode);

        if (_playButton != null)
        {
            _playButton.onClick.RemoveAllListeners();
            // Play is always visible; a null onPlay makes the button do nothing instead of hiding
            // it.
            _playButton.onClick.AddListener(() => onPlay?.Invoke(this));
        }

        if (_settingsButton != null)
        {
            // A null callback hides the button and leaves it with no listener.
            _settingsButton.gameObject.SetActive(onSettings != null);
            _settingsButton.onClick.RemoveAllListeners();
            if (onSettings != null) _settingsButton.onClick.AddListener(() => onSettings(this));
        }

        if (_deleteButton != null)
        {
            _deleteButton.gameObject.SetActive(onDelete != null);
            _deleteButton.onClick.RemoveAllListeners();
            if (onDelete != null) _deleteButton.onClick.AddListener(() => onDelete(this));
        }
    }

    private void ApplyTaskModeStyling(TaskModes taskMode)
    {
        // Every task mode except SURVIVAL uses the training color.
        Color accent = taskMode == TaskModes.SURVIVAL ? _survivalColor : _trainingColor;

        string localizationKey = $"COMMON.{taskMode}";

        if (_leftHighlight != null) _leftHighlight.color = accent;
        if (_typeLabelBackground != null) _typeLabelBackground.color = accent;
        // Without the manager, the raw key such as COMMON.SURVIVAL is shown.
        if (_typeLabelText != null) _typeLabelText.text = LocalizationManager.instance != null ? LocalizationManager.instance.GetLocalizedValue($"{localizationKey}") : $"{localizationKey}";
    }
}
