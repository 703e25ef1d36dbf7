/*
 * Forwards window minimise and exit requests to ScreenManager.
 */
using UnityEngine;

public class WindowController : MonoBehaviour
{
    public void OnMinimizeWindow()
    {
        ScreenManager.instance.OnMinimize();
    }

    public void OnExitWindow()
    {
        ScreenManager.instance.OnExit();
    }
}
