/*
 * Translates SegmentedSelector indices into TaskModes through _modeByIndex. Each selection is
 * raised as the instance ModeChanged event and, when global, is also stored in the static
 * CurrentMode and raised as OnModeChanged. SetMode and SetModeAvailable turn a mode back into an
 * index. Static helpers save and load the last mode per training key in PlayerPrefs.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SegmentedSelector))]
public class TrainingTypeSelector : MonoBehaviour
{
    [SerializeField] private SegmentedSelector _selector;

    // Option i maps to TaskModes _modeByIndex[i] (order-agnostic, no hard-coded indices).
    [SerializeField] private TaskModes[] _modeByIndex = { TaskModes.SURVIVAL, TaskModes.TRAINING };

    [SerializeField] private bool _isGlobal = true;

    public static event Action<TaskModes> OnModeChanged;
    public event Action<TaskModes> ModeChanged;
    public TaskModes Mode { get; private set; }
    public static TaskModes CurrentMode { get; private set; }

    void Awake()
    {
        if (_selector == null) _selector = GetComponent<SegmentedSelector>();
    }

    /// <summary>
    /// Subscribed only while enabled, so selections made while disabled leave Mode unchanged.
    /// </summary>
    void OnEnable() => _selector.SelectionChanged += HandleIndex;
    void OnDisable() => _selector.SelectionChanged -= HandleIndex;

    private void HandleIndex(int index)
    {
        // Options beyond the array are ignored, e.g. a third option with a two-entry array.
        if (index < 0 || index >= _modeByIndex.Length) return;

        Mode = _modeByIndex[index];
        ModeChanged?.Invoke(Mode);
        if (_isGlobal)
        {
            CurrentMode = Mode;
            OnModeChanged?.Invoke(Mode);
        }
    }

    public void SetMode(TaskModes mode)
    {
        // IndexOf gives the first matching entry, or -1 when the mode is absent.
        int index = Array.IndexOf(_modeByIndex, mode);
        if (index < 0 || _selector == null) return;
        // SelectImmediate notifies even for the current index, so HandleIndex still runs.
        _selector.SelectImmediate(index);
    }

    public void SetModeAvailable(TaskModes mode, bool available)
    {
        int index = Array.IndexOf(_modeByIndex, mode);
        if (index < 0 || _selector == null) return;
        _selector.SetOptionInteractable(index, available);
    }

    public static TaskModes GetLastPlayedMode(string trainingKey, TaskModes fallback = TaskModes.TRAINING)
    {
        if (string.IsNullOrEmpty(trainingKey)) return fallback;
        // Key is "lastTaskMode_" plus the training key; the mode is stored as its int value.
        return (TaskModes)PlayerPrefs.GetInt("lastTaskMode_" + trainingKey, (int)fallback);
    }

    public static void SetLastPlayedMode(string trainingKey, TaskModes mode)
    {
        if (string.IsNullOrEmpty(trainingKey)) return;
        PlayerPrefs.SetInt("lastTaskMode_" + trainingKey, (int)mode);
        PlayerPrefs.Save();
    }
}
