/// <summary>
/// Checks whether the current training is the final one.
/// </summary>
public interface ITrainingEndHandler
{
    bool CheckFinalTraining();
}
