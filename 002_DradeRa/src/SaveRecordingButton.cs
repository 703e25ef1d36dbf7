/*
 * Enables a results-screen button once a finished capture file exists and, on click, copies that
 * file into a replay folder under the user's Documents with a descriptive name, then opens the
 * folder. Awake starts the button disabled, OnEnable subscribes to the scene VideoCapture's finish
 * event, HandleCaptureFinished stores the path and enables the button, and SaveRecording builds
 * the name from training, champion and score data.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attach this to the same GameObject as a Button.
/// Disables the button until a replay file is found, then lets the user copy it to the Documents folder.
/// </summary>
[RequireComponent(typeof(Button))]
public class SaveRecordingButton : MonoBehaviour
{
    [SerializeField]
    private GameObject disabledOverlay;

    private VideoCapture _videoCapture;
    private Button _button;
    private string _timestamp;
    private string _lastRecordingPath;

    private void Awake()
    {
        _button = GetComponent<Button>();
        _button.interactable = false;
        // The overlay always shows the inverse of interactable, so each place that changes
        // interactable also updates it.
        disabledOverlay.SetActive(!_button.interactable);
        _button.onClick.AddListener(SaveRecording);

        _lastRecordingPath = null;
    }

    private void Start()
    {
        TooltipFactory.CreateTooltip
        (
            _button,
            new TooltipConfiguration(),
            "",
            PlayerPrefsX.GetBool("record", false) ? "RESULTS.REPLAY_TOOLTIP" : "RESULTS.REPLAY_NOT_AVAILABLE_TOOLTIP"
        );
        // Captured once in Start with day precision only, so every save from this component gets
        // the same date suffix.
        _timestamp = DateTime.Now.ToString("yyyyMMdd");
    }

    private void OnEnable()
    {
        // Looked up on each enable; if no VideoCapture is found nothing subscribes and the button
        // stays disabled.
        _videoCapture = FindObjectOfType<VideoCapture>();
        if (_videoCapture != null)
            _videoCapture.OnCaptureFinished += HandleCaptureFinished;
    }

    private void OnDisable()
    {
        if (_videoCapture != null)
            _videoCapture.OnCaptureFinished -= HandleCaptureFinished;
    }

    private void HandleCaptureFinished(string path)
    {
        _lastRecordingPath = path;
        // Only a path that exists on disk enables the button; a missing file still records the
        // path but leaves the button disabled.
        _button.interactable = File.Exists(path);
        disabledOverlay.SetActive(!_button.interactable);
    }

    private void SaveRecording()
    {
        if (string.IsNullOrEmpty(_lastRecordingPath))
        {
            Debug.LogWarning("[SaveRecording] No recording available.");
            return;
        }

        // Build documents folder path
        var documentsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            "JalteLio",
            "Replays"
        );

        // Creates the folder and any missing parents, and does nothing when it already exists.
        Directory.CreateDirectory(documentsPath);


        var trainingName = EasingUtil.GetBaseTrainingName(TrainingConfig.GetCurrentTrainingData().trainingTitle.trainingKey);
        var championName = "NoChamp";
        var score = "0";
        var trainingData = TrainingConfig.GetCurrentTrainingData();
        if (trainingData != null && trainingData.championSO != null && !string.IsNullOrEmpty(trainingData.championSO.keyName))
        {
            championName = trainingData.championSO.keyName;
        }
        ResultsCanvas resultsCanvas = FindObjectOfType<ResultsCanvas>();
        if (resultsCanvas != null && resultsCanvas.Data != null)
        {
            score = resultsCanvas.Data.score.ToString();
        }

        // Compose file name
        var resultsCode = ".mp4";
        var fileName = trainingName + "_";
        if (championName != "")
        {
            fileName = fileName + championName + "_";
        }
        fileName = fileName + score + "_";
        fileName += _timestamp;
        fileName += resultsCode;
        // With base training name Aim, no champion and no results canvas this yields
        // Aim_NoChamp_0_ plus the yyyyMMdd stamp and .mp4; an identical name replaces the earlier
        // copy because overwrite is true.
        var dest = Path.Combine(documentsPath, fileName);

        try
        {
            File.Copy(_lastRecordingPath, dest, overwrite: true);
            Debug.Log($"[SaveRecording] Copied recording to:\n{dest}");
        }
        catch (Exception ex)
        {
            Debug.LogError($"[SaveRecording] Failed to copy recording: {ex.Message}");
            return;
        }

        Application.OpenURL("file://" + documentsPath);
    }
}
