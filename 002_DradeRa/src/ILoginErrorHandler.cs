/// <summary>
/// Shows the error from a failed login operation.
/// </summary>
public interface ILoginErrorHandler
{
    void ShowError(LoginOperationResult error);
}
