/*
 * Filter toggle that stores a video skill type string and shows it as its label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VideoFilterToggle : MonoBehaviour
{
    private string videoSkillType = "";
    private TextMeshProUGUI toggleText;
    private Toggle toggle;

    void Awake()
    {
        toggleText = GetComponentInChildren<TextMeshProUGUI>();
        toggle = GetComponent<Toggle>();
    }

    /// <summary>
    /// Sets the toggle state without invoking onValueChanged listeners, so code can set it without
    /// it acting like a user click.
    /// </summary>
    public void SetStateToggle(bool newState)
    {
        toggle.SetIsOnWithoutNotify(newState);
    }

    public void SetVideoSkillType(string videoSkillType)
    {
        this.videoSkillType = videoSkillType;
        toggleText.text = videoSkillType;
    }

    public string GetVideoSkillType()
    {
        return videoSkillType;
    }
}
