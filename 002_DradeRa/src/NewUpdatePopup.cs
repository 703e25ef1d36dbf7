/*
 * Offers a software update and drives the whole download and install flow. Initialize fills in
 * localized text and locks the update button when the status data has no update URL. OnStartUpdate
 * streams the installer to a file in the user's Downloads folder while a slider shows progress.
 * The request is aborted after 90 seconds without progress, and either the error panel or the
 * finish panel is shown at the end. OnExecuteUpdate launches the saved installer and quits the
 * application a few real-time seconds later.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using Application = UnityEngine.Application;
using Environment = System.Environment;
using UnityEngine.UI;

public class NewUpdatePopup : PopupParent
{
    const string UPDATE_URL = "https://updates.example/SetupUG.exe";
    private const string EXE_NAME = "SetupUG.exe";
    private const float QUIT_AFTER_INSTALLER_LAUNCH_SECONDS = 3f;
    [SerializeField] private TMP_Text _title;
    [SerializeField] private TMP_Text _text;
    [SerializeField] private GameObject _updateButton;
    [SerializeField] private GameObject _downloadingPanel;
    [SerializeField] private GameObject _finishUpdatePanel;
    [SerializeField] private GameObject _updateStartingText;
    [SerializeField] private GameObject _errorsPanel;
    [SerializeField] private LinealSlider _loadingSlider;
    [SerializeField] private TMP_Text _downloadingText;
    [SerializeField] private TMP_Text _loadingProgressText;
    
    
    /// <summary>
    /// The active download; set by SendDownloadRequest and read by the polling loop and the stall
    /// check.
    /// </summary>
    private UnityWebRequest _request;
    /// <summary>
    /// Unscaled seconds since the download progress last increased.
    /// </summary>
    private float _stuckDownloadTime = 0;
    private const int NO_PROGRESSION_TIMEOUT_SECONDS = 90;
    private float _lastProgressValue = 0;
    private string _downloadFilePath = "";
    
    public void Initialize(SoftwareUpdateData softwareUpdateData)
    {
        var popupTitle = LocalizationManager.instance.GetLocalizedValue("POPUP.UPDATE_TITLE");
        var softwareData = softwareUpdateData.GetLocalizedData(LocalizationManager.instance.GetCurrentLanguageLocalizationSufix());
        // Null-conditional access leaves the localized title and description blank when no data
        // exists for the current language.
        _title.text = popupTitle + " " + softwareData?.Title;
        _text.text = softwareData?.Description;
        // Appends the ellipsis to whatever text the label currently holds.
        _downloadingText.text = _downloadingText.text + "...";
        
        if (string.IsNullOrEmpty(SoftwareStatusManager.SoftwareStatusData.UpdateUrl))
        {
            var button = _updateButton.GetComponent<Selectable>();
            // With no update URL the button is made non-interactive, and a tooltip with a
            // localized explanation is attached to it.
            button.interactable = false;
            var tooltipConfig = new TooltipConfiguration();
            tooltipConfig.horizontalFitMode = ContentSizeFitter.FitMode.Unconstrained;
            TooltipFactory.CreateTooltip(button, tooltipConfig , string.Empty, "COMMON.UPDATE_LOCKED_BETA");
        }
    }

    private IEnumerator DownloadAndUpdate()
    {
        Debug.Log("Downloading Update");

        SendDownloadRequest();    
        
        // Polls once per frame until the request reports done, then hands over to OnRequestEnded.
        while (_request != null && !_request.isDone)
        {
            UpdateDownloadProgress(_request.downloadProgress);
            yield return null;
        }

        OnRequestEnded();
    }

    private void SendDownloadRequest()
    {
        _request = UnityWebRequest.Get(SoftwareStatusManager.SoftwareStatusData.UpdateUrl);
        // The target is the Downloads folder under the user profile. ExecuteUpdate rebuilds this
        // same path when launching the installer.
        string downloadsPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Downloads";
        _downloadFilePath = Path.Combine(downloadsPath, EXE_NAME);
        // DownloadHandlerFile writes the response body straight to that file instead of keeping it
        // in memory.
        _request.downloadHandler =  new DownloadHandlerFile(_downloadFilePath);
        _request.SendWebRequest();
        _downloadingPanel.SetActive(true);
        // Stall tracking restarts for each new request.
        _stuckDownloadTime = 0;
        _lastProgressValue = 0;
    }

    private void UpdateDownloadProgress(float progress)
    {
        _loadingSlider.Value = progress;
        // Progress runs from 0 to 1 and is rounded up, so 0.423 shows as "43%".
        var progressPercentage = Mathf.CeilToInt(progress * 100);
        _loadingProgressText.text = $"{progressPercentage}%";
        
        Debug.Log($"Downloading progress: {progressPercentage}%");
        
        CheckForStuckProgress(progress);
    }

    private void OnRequestEnded()
    {
        _downloadingPanel.SetActive(false);
        // Only connection and protocol errors count as failure here; any other final result shows
        // the finish panel.
        if (_request.result == UnityWebRequest.Result.ConnectionError ||
            _request.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError("Error downloading update: " + _request.error);
            _errorsPanel.SetActive(true);
            return;
        }
        
        Debug.Log("Update downloaded to: " + _downloadFilePath);
        _finishUpdatePanel.gameObject.SetActive(true);
    }

    private void CheckForStuckProgress(float progress)
    {
        // Any increase resets the stall timer. Equal or lower values let it keep accumulating.
        if (_lastProgressValue < progress)
        {
            _lastProgressValue = progress;
            _stuckDownloadTime = 0;
            return;
        }

        // Unscaled time keeps the timeout running even when the game's time scale is zero.
        _stuckDownloadTime += Time.unscaledDeltaTime;
        
        if (_stuckDownloadTime >= NO_PROGRESSION_TIMEOUT_SECONDS)
        {
            Debug.LogError($"Downloading Timeout. Took more than {NO_PROGRESSION_TIMEOUT_SECONDS} seconds without progress. Aborting");
            _request.Abort();
        }
    }

    public void OnStartUpdate()
    {
        // Hides the update button and any previous error before the download starts.
        _updateButton.SetActive(false);
        _errorsPanel.SetActive(false);
        StartCoroutine(DownloadAndUpdate());
    }

    public void OnExecuteUpdate()
    {
        StartCoroutine(ExecuteUpdate());
    }

    IEnumerator ExecuteUpdate()
    {
        _finishUpdatePanel.SetActive(false);
        _updateStartingText.SetActive(true);
        
        // Two frame ends let the "starting" text render before the installer is launched.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        string downloadsPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Downloads";
        _downloadFilePath = Path.Combine(downloadsPath, EXE_NAME);

        try
        {
            // Process.Start opens the downloaded file; if it throws, the error panel is shown and
            // the application keeps running.
            Process.Start(_downloadFilePath);
        }
        catch (Exception e)
        {
            Debug.LogError("There was an error opening the installer: " + e.Message + " || " + e.StackTrace);
            _updateStartingText.SetActive(false);
            _errorsPanel.SetActive(true);
            yield break;
        }

        Debug.Log("Opened installer. Quitting");
        
        // Waits in real time, so the quit happens even when the time scale is zero.
        yield return new WaitForSecondsRealtime(QUIT_AFTER_INSTALLER_LAUNCH_SECONDS);
        Application.Quit();
    }

    public void OnContactWithSupport()
    {
        // Opens the support help page in the system browser.
        Application.OpenURL("https://support.example/channels/help");
    }
    
    public void OnUpdateManually()
    {
        // Opens the fixed installer download address in the browser, as a manual alternative to
        // the in-app download.
        Application.OpenURL(UPDATE_URL);
    }
}
