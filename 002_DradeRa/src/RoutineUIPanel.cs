/*
 * Builds the list rows for one daily routine and keeps the title localized while enabled. Pending
 * items come first, then a separator once the routine has started, then resolved items. All rows
 * share one toggle group, so one row is on at a time. A row turning on calls back
 * DisplayRoutineItem, which forwards the item and the stored routine to the info panel. After each
 * build, the first pending row, or the first resolved row when none are pending, is switched on.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoutineUIPanel : MonoBehaviour
{
    [SerializeField] private RoutineItemInfoPanel _routineItemInfoPanel;
    [SerializeField] private GameObject _routineItemPrefab;
    [SerializeField] private Transform _layoutTransform;
    [SerializeField] private NextTrainingRoutineUIPanel _nextTrainingPanel;
    [SerializeField] private  ToggleGroup _toggleGroup;
    [SerializeField] TMP_Text _routineTitle;
    [SerializeField] GameObject _trainingsCompletedSeparator;

    /// <summary>
    /// Toggle switched on after a build; set to null at the start of each build.
    /// </summary>
    Toggle _firstToggle;
    
    Routine _routine;

    public void OnEnable()
    {
        LocalizationManager.instance.OnChangeLanguage += GenerateTitle;
    }

    void OnDisable()
    {
        LocalizationManager.instance.OnChangeLanguage -= GenerateTitle;
    }

    public void DisplayDailyRoutine(Routine routine)
    {
        // Stored first because GenerateTitle, GenerateRoutineItems and later DisplayRoutineItem
        // calls all read it.
        _routine = routine;
        
        GenerateTitle();
        
        GenerateRoutineItems();

        _nextTrainingPanel.Initialize(_routine);
    }

    void GenerateTitle()
    {
        _routineTitle.text = _routine.GetTitle();
    }
    
    void GenerateRoutineItems()
    {
        foreach (Transform child in _layoutTransform)
        {
            // Unity's Destroy takes effect at the end of the frame, so old rows still sit under
            // the layout while new ones are added.
            Destroy(child.gameObject);
        }

        _firstToggle = null;

        List<RoutineItem> routineList = _routine.GetRoutineList();
        
        bool isFirstItem = true;
        int pendingItemCounter = 0;

        foreach (RoutineItem routineItem in routineList)
        {
            if (!routineItem.IsResolved)
            {
                RoutineListItemUI routineUIItem =
                    Instantiate(_routineItemPrefab, _layoutTransform).GetComponent<RoutineListItemUI>();
                // Only the first pending row gets true here.
                routineUIItem.Initialize(routineItem, this, isFirstItem);
                isFirstItem = false;
                
                Toggle toggle = routineUIItem.GetComponent<Toggle>();
                toggle.group = _toggleGroup;

                if(_firstToggle == null) { _firstToggle = toggle; }
                
                pendingItemCounter++;
            }
        }

        // With items [resolved, pending, pending], the counter is 2, so the first pending row
        // stays selected; with no pending items, the first resolved row becomes the selected one.
        isFirstItem = pendingItemCounter == 0;

        // The separator is added only after the routine has started, and it sits between the two
        // groups.
        if (_routine.IsRoutineStarted())
        {
            Instantiate(_trainingsCompletedSeparator, _layoutTransform);
        }

        foreach (RoutineItem routineItem in routineList)
        {
            if (routineItem.IsResolved)
            {
                RoutineListItemUI routineUIItem =
                    Instantiate(_routineItemPrefab, _layoutTransform).GetComponent<RoutineListItemUI>();
                routineUIItem.Initialize(routineItem, this, false);

                Toggle toggle = routineUIItem.GetComponent<Toggle>();
                toggle.group = _toggleGroup;
                
                if(isFirstItem)
                {
                    _firstToggle = toggle; 
                    isFirstItem = false;
                }
            }
        }

        // An empty routine list leaves every row off.
        if (_firstToggle != null)
        {
            _firstToggle.isOn = true;
        }

    }

    public void DisplayRoutineItem(RoutineItem routineItem)
    {
        _routineItemInfoPanel.DisplayRoutineItem(routineItem, _routine);
    }
}
