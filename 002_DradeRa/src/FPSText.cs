using TMPro;
using UnityEngine;

/// <summary>
/// Displays rounded current device FPS in a TextMeshPro component.
/// </summary>
public class FPSText : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI frameText;
    [SerializeField]
    private float updateInterval = 0.5f;       // Seconds
    [SerializeField]
    private GameObject fpsObject;

    private float _accumulatedTime;
    private int _accumulatedFrames;

    private void Start()
    {
        // Visibility is restored from saved preferences, hidden by default.
        fpsObject.SetActive(PlayerPrefsX.GetBool("showFPS", false));
    }

    private void Update()
    {
        // Input is checked even while hidden, since the same keys must also turn the counter back
        // on.
        ShowOrHideInput();
        if (!fpsObject.activeSelf)
        {
            return;
        }

        UpdateFPS();
    }

    private void UpdateFPS()
    {
        // Accumulate frame count
        _accumulatedTime += Time.unscaledDeltaTime;
        _accumulatedFrames++;
        // Update FPS value after interval
        if (_accumulatedTime >= updateInterval)
        {
            // Average over the interval: 30 frames in 0.5 s gives 60.
            float fps = _accumulatedFrames / _accumulatedTime;
            frameText.text = Mathf.RoundToInt(fps).ToString();

            // Reset counters for next interval
            _accumulatedTime = 0f;
            _accumulatedFrames = 0;
        }
    }

    private void ShowOrHideInput()
    {
        // Toggle FPS visibility with modifier key + F
        bool alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        if (alt && Input.GetKeyDown(KeyCode.F))
        {
            ToggleActive();
        }
    }

    private void ToggleActive()
    {
        // Persisted right away so the choice survives restarts.
        fpsObject.SetActive(!fpsObject.activeSelf);
        PlayerPrefsX.SetBool("showFPS", fpsObject.activeSelf);
    }
}
