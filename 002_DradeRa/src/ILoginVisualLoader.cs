/// <summary>
/// Starts and stops a loading visual during login.
/// </summary>
public interface ILoginVisualLoader
{
    void SetToLoading();
    void StopLoading();
}
