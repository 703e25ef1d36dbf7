using UnityEngine;

// Handles number of login tasks and turns the login loading state on and off based on how many tasks are being executed
// Use ex.: using (new LoginTask())
public class LoginTask : System.IDisposable
{
    /// <summary>
    /// Shared by all instances, so nested tasks keep the loading state on until the last one is
    /// disposed. For example, two tasks give a count of 2 and the UI unlocks only when it drops to
    /// 0.
    /// </summary>
    private static int tasksCount = 0;
    
    public static void Reset()
    {
        tasksCount = 0;
    }
    
    public LoginTask()
    {
        tasksCount++;

        // The count goes up even when no controller exists, so the pairing with Dispose still
        // holds.
        LoginPanelsController loginController = LoginHandler.GetLoginPanelsController();
        if (loginController != null)
        {
            loginController.SetInTask();
        }
    }
    
    public void Dispose()
    {
        tasksCount--;

        // Reset to zero so extra Dispose calls cannot leave a negative count that would delay the
        // next unlock.
        if (tasksCount <= 0)
        {
            LoginPanelsController loginController = LoginHandler.GetLoginPanelsController();
            
            if (loginController != null)
            {
                loginController.SetOutOfTask();
            }

            tasksCount = 0;
        }
    }
}
