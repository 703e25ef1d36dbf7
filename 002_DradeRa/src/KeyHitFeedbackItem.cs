/*
 * Shows one hit-feedback label by setting its TextMeshPro text and color, and destroys its own
 * game object through ToDestroy.
 */
using TMPro;
using UnityEngine;

public class KeyHitFeedbackItem : MonoBehaviour
{
    private TextMeshProUGUI _title;

    public void Awake()
    {
        _title = GetComponent<TextMeshProUGUI>();
    }

    public void Initialize(string text, Color color)
    {
        _title.text = text;
        _title.color = color;
    }

    void ToDestroy()
    {
        Destroy(gameObject);
    }
}
