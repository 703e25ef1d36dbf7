/*
 * Each time it is enabled, passes the weekly routine's day count and current day to the timeline
 * slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WeeklyRoutineScheduleDisplayer : MonoBehaviour
{
    [SerializeField] TimelineSlider _timelineSlider;

    void OnEnable()
    {
        DisplayWeeklyRoutine(TailoredRoutineManager.WeeklyRoutineLifetimeManager.WeeklyRoutine);
    }

    void DisplayWeeklyRoutine(WeeklyRoutine weeklyRoutine)
    {
        // With no weekly routine, the slider keeps its previous state.
        if (weeklyRoutine == null) 
        {
            return;
        }
            
        int routineDays = weeklyRoutine.GetRoutines().Count;
        
         _timelineSlider.Initialize(routineDays, weeklyRoutine.CurrentDay);
    }
}
