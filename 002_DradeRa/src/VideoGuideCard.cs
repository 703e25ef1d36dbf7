/*
 * Holds references for a video guide card's title, image and border, and can hide its settings
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VideoGuideCard : MonoBehaviour
{
    public TMP_Text trainingText;
    public Image image;
    public Image trainingBorderImage;

    [SerializeField] GameObject _lockedParent;
    [SerializeField] GameObject _settingsButton;

    public void SetLocked()
    {
    }

    /// <summary>
    /// Hide the card's settings button.
    /// </summary>
    public void HideSettings()
    {
        // Unity's object bool check skips an unassigned or destroyed button.
        if (_settingsButton) _settingsButton.SetActive(false);
    }

    public void OnPlayVideoButton()
    {

    }
}
