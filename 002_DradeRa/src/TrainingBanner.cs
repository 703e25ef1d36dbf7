/*
 * Pushes the inspector-set label, gradient, gradient rotation and tail color into the wired child
 * components. ExecuteAlways together with Apply in both OnValidate and Awake makes edits show in
 * the editor right away and also apply when play starts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[ExecuteAlways]
public class TrainingBanner : MonoBehaviour
{
    [Header("Gradient")]
    [SerializeField] private Gradient _gradient;

    [Header("Wiring (set once in prefab)")]
    [SerializeField] private TMP_Text _text;
    [SerializeField] private GradientImage _gradientImage;

    [SerializeField] private Image _tailImage;

    [Header("Content")]
    [SerializeField] private string _label = "TOP TRAINING";

    /// <summary>
    /// Passed unchanged to GradientImage.SetRotation; the attribute only limits the inspector
    /// slider.
    /// </summary>
    [Range(0, 360), SerializeField] private float _gradientRotation = 251f;

    [Header("Tail")]
    [SerializeField] private Color _tailColor = new Color(0.365f, 0.171f, 0.557f, 1f);

    void OnValidate()
    {
        Apply();
    }

    void Awake()
    {
        Apply();
    }

    private void Apply()
    {
        // Each part is checked separately, so a prefab with some references unassigned still gets
        // the rest applied.
        if (_text != null)
        {
            _text.text = _label;
        }

        if (_gradientImage != null)
        {
            _gradientImage.SetGradient(_gradient);
            _gradientImage.SetRotation(_gradientRotation);
        }

        if (_tailImage != null)
        {
            _tailImage.color = _tailColor;
        }
    }
}
