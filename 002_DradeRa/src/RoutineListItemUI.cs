/*
 * Represents one row of the routine list. The row shows the upper-cased base training name, a mode
 * label chosen by the training source, and the task colour. Resolved items are dimmed and
 * unavailable items carry an icon. Text is rebuilt on every language change until the row is
 * destroyed. When the row's toggle turns on, it asks its RoutineUIPanel to show the item.
 * Initialize relies on the CanvasGroup fetched in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class RoutineListItemUI : MonoBehaviour
{
    [SerializeField] private TMPro.TMP_Text _title;
    [SerializeField] private TMPro.TMP_Text _trainingModeText;
    [SerializeField] private Image _taskIcon;
    [SerializeField] private GameObject _completedMask;
    [SerializeField] private GameObject _unavailableIcon;
    [SerializeField] private Image _background;

    /// <summary>
    /// Alpha of resolved rows; pending rows use _pendingAlpha, fully opaque by default.
    /// </summary>
    [Range(0,1)]
    [SerializeField] float _realizedAlpha = 0.15f;
    [SerializeField] float _pendingAlpha = 1;
    
    Toggle _toggle;

    CanvasGroup _canvasGroup;

    RoutineItem _routineItem;
    RoutineUIPanel _routinePanel;

    TrainingConfigData trainingConfig;

    bool isFirstItem;

    void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public void Initialize(RoutineItem routineItem, RoutineUIPanel routinePanel, bool isFirstItem)
    {
        this.isFirstItem = isFirstItem;
        trainingConfig = routineItem.GetTrainingData;
        
        _routineItem = routineItem;
        _routinePanel = routinePanel;

        SetText();
        // Stays subscribed until OnDestroy removes the handler.
        LocalizationManager.instance.OnChangeLanguage += SetText;
        _taskIcon.color = ColorPalette.GetTaskColor(routineItem.GetTrainingData.trainingTitle.trainingTaskV2);

        // With the defaults, a resolved row is drawn at 0.15 alpha and a pending one at 1.
        _canvasGroup.alpha = routineItem.IsResolved ? _realizedAlpha : _pendingAlpha;
        
        _unavailableIcon.SetActive(!routineItem.IsAvailable);

        _toggle = GetComponent<Toggle>();
    }

    void SetText()
    {
        TrainingKey trainingKey = trainingConfig.trainingTitle.trainingKey;

        _title.text =
            EasingUtil.GetBaseTrainingName(trainingKey).ToUpper();

        var racSource = _routineItem.GetTrainingData.trainingSource;

        // Only WeeklyRoutine and EvaluationRoutine sources set the mode label; any other source
        // keeps the text the prefab had.
        switch (racSource)
        {
          case TrainingSource.WeeklyRoutine:
              _trainingModeText.text = EasingUtil.GetTaskModeName(trainingKey);
              break;
          case TrainingSource.EvaluationRoutine:
              _trainingModeText.text = GetEvaluationModeText();
              break;
        }
    }

    string GetEvaluationModeText()
    {
        // TRAINING mode gives the task mode name, SURVIVAL gives the localized "COMMON.EVALUATION"
        // text, and any other mode gives an empty string.
        TaskModes taskMode = EasingUtil.GetTaskMode(trainingConfig.trainingTitle.trainingKey);

        string trainingModeText = taskMode switch
        {
            TaskModes.TRAINING => EasingUtil.GetTaskModeName(trainingConfig.trainingTitle.trainingKey),
            TaskModes.SURVIVAL => _trainingModeText.text = LocalizationManager.instance.GetLocalizedValue("COMMON.EVALUATION"),
            _ => ""
        };

        return trainingModeText;

    }
    void OnDestroy()
    {
        LocalizationManager.instance.OnChangeLanguage -= SetText;
    }

    public void OnToggleRoutineListItem(bool isOn)
    {
        // Only switching on acts; the off event a toggle group sends to the previous row is
        // ignored, and a row with no panel does nothing.
        if (isOn && _routinePanel != null)
        {
            _routinePanel.DisplayRoutineItem(_routineItem);
        }
    }
}
