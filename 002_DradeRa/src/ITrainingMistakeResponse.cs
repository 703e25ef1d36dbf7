/// <summary>
/// Runs the response to a training mistake, and resets it.
/// </summary>
public interface ITrainingMistakeResponse
{
  void ExecuteResponse();
  void Reset();
}
