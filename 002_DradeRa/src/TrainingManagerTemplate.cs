/// <summary>
/// Extends lane training so that the start state starts the timer with int.MaxValue, moves to
/// Training and raises OnTrainingStart. The end state runs the base end handling, which sets the
/// state to None and applies results, and then raises OnTrainingEnd.
/// </summary>
public class TrainingManagerTemplate : MobaTrainingParent
{
    #region STATE METHODS
    private TrainingParentSO _definition;
    private SpawnerBase _spawner;

    protected override void UpdateStartState()
    {
        base.UpdateStartState();

        _timer.StartTimer(int.MaxValue);
        cvv = TrainingState.Training;
        OnTrainingStart?.Invoke();
    }

    protected override void UpdateTrainingState()
    {
        base.UpdateTrainingState();
    }

    protected override void UpdateEndState()
    {
        base.UpdateEndState();
        cvv = TrainingState.None;
        OnTrainingEnd?.Invoke();
    }


    #endregion STATE METHODS
}
