/*
 * Each time it is enabled, shows today's routine from the manager's weekly routine in the panel.
 */
using UnityEngine;

public class WeeklyRoutineUIHandler : MonoBehaviour
{
    [SerializeField] RoutineUIPanel _routineUIPanel;

    void OnEnable()
    {
        _routineUIPanel.DisplayDailyRoutine(TailoredRoutineManager.WeeklyRoutine.GetTodaysRoutine());
    }
}
