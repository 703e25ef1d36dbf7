/*
 * Shows a blocking popup that matches the software status reported by SoftwareStatusManager. An
 * outdated version opens an update popup, and maintenance or connection errors open toast messages
 * whose buttons quit the application. The status is checked each time the handler is enabled, and
 * status-change events are handled as well. The subscription runs from Awake to OnDestroy, so
 * events are handled even while the object is disabled.
 */
using UnityEngine;

public class SoftwareStatusPopUpHandler : MonoBehaviour
{
    [SerializeField] private GameObject _newUpdatePopUp;

    private void Awake()
    {
        SoftwareStatusManager.OnSoftwareStatusUpdated += CheckPopUps;
    }

    private void OnDestroy()
    {
        SoftwareStatusManager.OnSoftwareStatusUpdated -= CheckPopUps;
    }

    private void OnEnable()
    {
        CheckPopUps(SoftwareStatusManager.GetSoftwareState());
    }

    

    private void CheckPopUps(SoftwareStatusManager.SoftwareStatus softwareStatus)
    {
        Debug.Log(">>> Checking popup status due to software status changing");
        switch (softwareStatus)
        {
            case SoftwareStatusManager.SoftwareStatus.OUTDATED_VERSION:
                // The update popup opens non-skippable at priority 999 and is then given the
                // update data held by the manager.
                NewUpdatePopup popupOut = PopupsManager.instance.OpenPopUp(_newUpdatePopUp, new PopUpPriority
                {
                    Skippable = false,
                    Priority = 999
                }) as NewUpdatePopup;
                
                popupOut.Initialize(SoftwareStatusManager.SoftwareStatusData.UpdateData);
                break;
            case SoftwareStatusManager.SoftwareStatus.MAINTENANCE:
                // The default buttons of the toast are set to quit the application, so the user
                // cannot continue into the app from this state.
                PopupsManager.instance.OpenToastPopUp("SOFTWARE.MAINTENANCE", new PopUpPriority
                {
                    Skippable = false,
                    Priority = 999
                }).SetOnClickDefaultButtons(ExitApplication);
                break;
            case SoftwareStatusManager.SoftwareStatus.CONNECTION_ERROR:
                PopupsManager.instance.OpenToastPopUp("COMMON.ERROR_SERVER_RESTART", new PopUpPriority
                {
                    Skippable = false,
                    Priority = 999
                }).SetOnClickDefaultButtons(ExitApplication);
                break;
            // A healthy status only logs, and any status not listed here opens nothing.
            case SoftwareStatusManager.SoftwareStatus.SOFTWARE_OK:
                Debug.Log(">>> Software OK!");
                break;
        }
    }

    private void ExitApplication()
    {
        Application.Quit();
    }
}
