/// <summary>
/// Makes sure there is exactly one subscription to routine status changes, since Initialize removes
/// the handler before adding it again. When a routine becomes ready, it records the
/// Routine_Generation tutorial as pending for TutorialManager.Start to play.
/// </summary>
public static class TutorialRoutinesListener
{
    public static void Initialize()
    {
        TailoredRoutineManager.OnTailoredRoutineStatusChanged -= SetTutorialTrigger;
        TailoredRoutineManager.OnTailoredRoutineStatusChanged += SetTutorialTrigger;
    }
    
    static void SetTutorialTrigger(TailoredRoutineManager.Status status)
    {
        if (status != TailoredRoutineManager.Status.RoutineReady)
            return;
        TutorialTriggerData.Set(TutorialType.Routine_Generation);
    }
}
