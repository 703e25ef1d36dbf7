/// <summary>
/// Two calls that turn some state on and off.
/// </summary>
public interface IDisabledStateHandle
{
    void EnableState();
    void DisableState();
}
