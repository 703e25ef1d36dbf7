/*
 * Lets a maintainer edit camera settings on a live CameraController and keep them as JSON. Start
 * finds the controller, either on the same GameObject or elsewhere in the scene, and snapshots its
 * values through CameraConfigData as the reset target. DrawWindow lays out sliders that write
 * straight into ten controller fields, a speed-versus-distance graph, and Save, Load and Reset
 * buttons. Each button goes through CameraConfigData, which covers all eighteen settings, so Load
 * and Reset also change settings that have no slider. The status line shows the outcome of the
 * last button pressed.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// UI Tool for adjusting camera parameters in real-time and saving them to a JSON file.
/// </summary>
public class CameraTweakerUI : MonoBehaviour
{
    private CameraController _controller;
    private Rect _windowRect = new Rect(20, 20, 320, 500);
    private bool _isVisible = false;
    private float _uiScale = 1.5f; // Multiplier for text size

    private string _statusMessage = "";

    // Store original values to restore "Defaults" button
    private CameraConfigData _defaultData;

    void Start()
    {
        _controller = GetComponent<CameraController>();
        if (!_controller)
            _controller = FindObjectOfType<CameraController>();

        if (_controller)
        {
            // Taken when this Start runs, before any JSON is loaded, so Reset Defaults returns to
            // the values the controller had at that moment. Without a controller this stays null
            // and reset does nothing.
            _defaultData = new CameraConfigData().CopyFrom(_controller);
        }
    }

    void Update()
    {
    }

    void OnGUI()
    {
        // Keep UI visible even if paused so we can tweak settings when paused
        if (!_isVisible || _controller == null) return;

        // Apply scaling matrix
        Matrix4x4 oldMatrix = GUI.matrix;
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(_uiScale, _uiScale, 1));

        // Restoring the saved matrix keeps the scaling from affecting GUI drawn by other scripts.
        GUI.matrix = oldMatrix;
    }

    void DrawWindow(int windowID)
    {
        GUILayout.BeginVertical();

        GUILayout.Label("Dynamic Camera Settings");

        // CONTROLS
        GUILayout.Label("(Lower Time = Faster");
        // Each slider's result is stored back on the controller in the same GUI pass, so edits
        // take effect at once.
        _controller.SmoothTime = Slider("Slow Smooth Time", _controller.SmoothTime, 0f, 2f);

        GUILayout.Space(5);
        GUILayout.Label("Distance-Based Speed (World Units)");
        _controller.MaxCameraSpeed = Slider("Max Speed", _controller.MaxCameraSpeed, 10f, 200f);
        _controller.MinCameraSpeed = Slider("Min Speed", _controller.MinCameraSpeed, 0f, 50f);
        _controller.CameraAcceleration = Slider("Acceleration", _controller.CameraAcceleration, 10f, 200f);
        _controller.DecelerationDistance = Slider("Decel Dist", _controller.DecelerationDistance, 0.1f, 50f);
        _controller.DecelerationExponent = Slider("Brake Sharpness", _controller.DecelerationExponent, 0.1f, 5f);

        GUILayout.Space(10);
        // Drawn after the speed sliders, so the graph reflects the values they set in this pass.
        DrawGraph();

        GUILayout.Space(10);
        GUILayout.Label("MMB Drag & Push");
        _controller.BoundaryShiftSpeed = Slider("Push Speed (Higher=Fast)", _controller.BoundaryShiftSpeed, 0f, 500f);
        _controller.BoundaryReturnDuration = Slider("Return Duration (Lower=Fast)", _controller.BoundaryReturnDuration, 0f, 2.0f);
        _controller.MMBSmoothTime = Slider("MMB Smooth Time", _controller.MMBSmoothTime, 0f, 0.5f);
        _controller.MMBEdgeThreshold = Slider("Edge Threshold", _controller.MMBEdgeThreshold, 0.5f, 1.0f);

        GUILayout.Space(15);
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("Save JSON", GUILayout.Height(30))) SaveConfig();
        if (GUILayout.Button("Load JSON", GUILayout.Height(30))) LoadConfig();
        if (GUILayout.Button("Reset Defaults", GUILayout.Height(30))) ResetToDefaults();

        GUILayout.EndHorizontal();

        if (!string.IsNullOrEmpty(_statusMessage))
            GUILayout.Label(_statusMessage);

        GUILayout.EndVertical();

        // Make the window draggable
        GUI.DragWindow();
    }

    void ResetToDefaults()
    {
        if (_defaultData != null)
        {
            _defaultData.ApplyTo(_controller);
            _statusMessage = "Reset to application start values.";
        }
    }

    /// <summary>
    /// The text field shows the value to three decimals and, when its text parses, overrides the
    /// slider. Typed values are not clamped, so entering 250 for Max Speed keeps 250 beyond the
    /// slider's 200 end. Unparsable text leaves the slider value.
    /// </summary>
    float Slider(string label, float val, float min, float max)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(label, GUILayout.Width(140));
        val = GUILayout.HorizontalSlider(val, min, max);
        // Text field for precise entry
        string s = GUILayout.TextField(val.ToString("F3"), GUILayout.Width(50));
        if (float.TryParse(s, out float result)) val = result;
        GUILayout.EndHorizontal();
        return val;
    }

    /// <summary>
    /// Overwrites CameraConfig.json in the streaming assets folder with indented JSON of all
    /// eighteen settings, creating the folder first if it does not exist.
    /// </summary>
    void SaveConfig()
    {
        // Sync current settings to config
        CameraConfigData current = new CameraConfigData().CopyFrom(_controller);

        string json = JsonUtility.ToJson(current, true);
        string path = Path.Combine(Application.streamingAssetsPath, "CameraConfig.json");

        if (!Directory.Exists(Application.streamingAssetsPath))
            Directory.CreateDirectory(Application.streamingAssetsPath);

        File.WriteAllText(path, json);
        _statusMessage = "Saved to " + path;
        Debug.Log(_statusMessage);
    }

    void LoadConfig()
    {
        string path = Path.Combine(Application.streamingAssetsPath, "CameraConfig.json");
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);
            // FromJson builds a fresh object, so a key missing from the file stays 0 and ApplyTo
            // then writes that 0 to the controller.
            CameraConfigData loaded = JsonUtility.FromJson<CameraConfigData>(json);
            if (loaded != null)
            {
                loaded.ApplyTo(_controller);
                _statusMessage = "Loaded Configuration!";
            }
            else _statusMessage = "Failed to parse JSON.";
        }
        else
        {
            _statusMessage = "No config file found.";
        }
    }

    /// <summary>
    /// Plots speed against distance. Below DecelerationDistance the speed is Lerp(MinCameraSpeed,
    /// MaxCameraSpeed, (d / DecelerationDistance)^DecelerationExponent); at or beyond it, the speed
    /// is MaxCameraSpeed.
    /// </summary>
    void DrawGraph()
    {
        // Graph Area
        Rect graphRect = GUILayoutUtility.GetRect(250, 100);
        GUI.Box(graphRect, "");

        // Max Display Domain: 1.5x Decel Dist to show approaching zone clearly
        float maxDist = _controller.DecelerationDistance * 1.5f;
        // The x range is 1.5 × DecelerationDistance, but at least 10. The default of 13.8 gives
        // 20.7, which puts the red brake line at 13.8 / 20.7 of the width, about 167 px on a 250
        // px graph.
        if (maxDist < 10f) maxDist = 10f;

        // Max Speed for scale (add 10% headroom)
        float maxSpeed = _controller.MaxCameraSpeed * 1.1f;

        Texture2D tex = Texture2D.whiteTexture;

        // Draw Scale Lines
        GUI.Label(new Rect(graphRect.x + 5, graphRect.y, 100, 20), $"Max: {_controller.MaxCameraSpeed:F0}");
        GUI.Label(new Rect(graphRect.x + graphRect.width - 40, graphRect.y + graphRect.height - 20, 40, 20), $"{maxDist:F0}m");

        // Brake Distance Indicator
        float decelX = (_controller.DecelerationDistance / maxDist) * graphRect.width;
        if (decelX > graphRect.width) decelX = graphRect.width; // Cap at edge

        GUI.color = new Color(1, 0, 0, 0.3f);
        GUI.DrawTexture(new Rect(graphRect.x + decelX, graphRect.y, 2, graphRect.height), tex);
        GUI.color = Color.white;

        // Draw Curve
        GUI.color = Color.green;
        int steps = (int)graphRect.width;
        for (int i = 0; i < steps; i += 2)
        {
            float distRatio = i / (float)steps;
            float dist = distRatio * maxDist;

            // Calculate Speed at this World Distance
            float speed = 0f;
            float decelDist = _controller.DecelerationDistance;
            // The 0.1 floor keeps the division below from dividing by zero.
            if (decelDist < 0.1f) decelDist = 0.1f;

            if (dist >= decelDist)
            {
                speed = _controller.MaxCameraSpeed;
            }
            else
            {
                // Worked with the defaults at half the brake distance: 0.5^1.95 ≈ 0.259, so speed
                // ≈ 1.16 + 48.84 × 0.259 ≈ 13.8.
                float t = Mathf.Pow(dist / decelDist, _controller.DecelerationExponent);
                speed = Mathf.Lerp(_controller.MinCameraSpeed, _controller.MaxCameraSpeed, t);
            }

            // Normalize speed to graph height (0=bottom, MaxSpeed=top)
            float speedRatio = speed / maxSpeed;
            if (speedRatio > 1f) speedRatio = 1f;

            // GUI y grows downward, so the ratio is flipped. Speeds are scaled to 1.1 ×
            // MaxCameraSpeed, which leaves about 9% of the box above the flat top of the curve.
            float y = graphRect.height - (speedRatio * graphRect.height);

            // Each dot is a 2 px square placed every 2 px, and together they form the curve.
            GUI.DrawTexture(new Rect(graphRect.x + i, graphRect.y + y, 2, 2), tex);
        }
        GUI.color = Color.white;
    }
}
