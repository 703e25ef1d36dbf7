/*
 * Each time it is enabled, draws the static evaluation routine in the routine panel and sets the
 * timeline slider from that routine's total and completed task counts.
 */
using UnityEngine;

public class EvaluationRoutineUIHandler : MonoBehaviour
{
    [SerializeField] private RoutineUIPanel _routineUIPanel;
    [SerializeField] private TimelineSlider _timelineSlider;
    
    void OnEnable()
    {
        Debug.Log("Should show evaluation routine!");
        _routineUIPanel.DisplayDailyRoutine(TailoredRoutineManager.EvaluationRoutine);
        _timelineSlider.Initialize(TailoredRoutineManager.EvaluationRoutine.TotalTasksCount(), TailoredRoutineManager.EvaluationRoutine.CompletedTasksCount());
    }
}
