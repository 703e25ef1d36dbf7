/*
 * Debug panel that follows the tailored routine status: while enabled it listens for status
 * changes, unlocks only the control group that matches the current status and shows the status
 * name. Its buttons force routine state, such as completing the evaluation or today's routine,
 * resetting, or moving the weekly routine a day forward or back. Most of them then reload the main
 * screen.
 */
using TMPro;
using UnityEngine;

public class TailoredRoutineDebugger : DebugPanel
{
    [Space]
    [SerializeField] CanvasGroup _evaluationGroup;
    [SerializeField] CanvasGroup _weeklyRoutineGroup;
    [SerializeField] CanvasGroup _configurationGroup;
    [SerializeField] TMP_Text _statusText;

    void OnEnable ()
    {
        RefreshGroups ( TailoredRoutineManager.CurrentStatus );
        TailoredRoutineManager.OnTailoredRoutineStatusChanged += RefreshGroups;
    }

    void OnDisable ()
    {
        TailoredRoutineManager.OnTailoredRoutineStatusChanged -= RefreshGroups;
    }

    void RefreshGroups ( TailoredRoutineManager.Status tailoredRoutineStatus )
    {
        // Any status other than these three leaves every group non-interactable.
        _evaluationGroup.interactable = tailoredRoutineStatus == TailoredRoutineManager.Status.EvaluationPending;
        _weeklyRoutineGroup.interactable = tailoredRoutineStatus == TailoredRoutineManager.Status.RoutineReady;
        _configurationGroup.interactable = tailoredRoutineStatus == TailoredRoutineManager.Status.ConfigurationPending;
        _statusText.text = tailoredRoutineStatus.ToString();
    }

    public void OnSetEvaluationDone ()
    {
        // Only marks the items completed; nothing is saved or reloaded here, unlike with the
        // day-completion button.
        TailoredRoutineManager.EvaluationRoutine.ForceComplete();
    }

    public void OnResetEvaluationRoutine ()
    {
        TailoredRoutineManager.SetStatusManually( TailoredRoutineManager.Status.EvaluationPending );
    }

    public void OnResetRoutine ()
    {
        TailoredRoutineManager.WeeklyRoutineLifetimeManager.ResetRoutine();
        MainManager.instance.LoadBody( MainManager.Bodies.Main, true );
    }
    
    public void OnRoutineForwardOneDay ()
    {
        TailoredRoutineManager.WeeklyRoutineLifetimeManager.WeeklyRoutine.ForwardOneDay();
        MainManager.instance.LoadBody( MainManager.Bodies.Main, true );
    }
    public void OnRoutineBackwardsOneDay ()
    {
        TailoredRoutineManager.WeeklyRoutineLifetimeManager.WeeklyRoutine.RewindOneDay();
        MainManager.instance.LoadBody( MainManager.Bodies.Main, true );
    }
    public void OnRoutineMarkDayAsCompleted ()
    {
        TailoredRoutineManager.WeeklyRoutine.GetTodaysRoutine().ForceComplete();
        // Saves the forced completion before the main screen reloads.
        TailoredRoutineManager.SaveCurrentStatus();
        MainManager.instance.LoadBody( MainManager.Bodies.Main, true );
    }
}
