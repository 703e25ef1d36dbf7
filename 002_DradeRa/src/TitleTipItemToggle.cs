/*
 * Represents one tip entry in a list. Initialize stores the tip data, click sound and controller
 * and writes the title; ShowVideo plays the sound and raises OnChangeTip with that tip for
 * listeners. The label is rewritten on every language change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TitleTipItemToggle : MonoBehaviour
{
    public TextMeshProUGUI labelText;

    private TipData _tipData;
    private AudioClip _toggleAudioClip;
    private VideoGuidesBodyManager tipsController;

    public TrainingTaskV2 trainingTaskV2 { get; private set; }
    public TrainingSkillV2 trainingSkillV2 { get; private set; }

    public delegate void OnChangeTipDelegate(TipData tipData);
    public event OnChangeTipDelegate OnChangeTip;
    public RawImage thumbnail;

    void Awake()
    {
        // RefreshTexts reads _tipData, so Initialize has to run before any language change reaches
        // this item.
        LocalizationManager.instance.OnChangeLanguage += RefreshTexts;
    }

    void OnDestroy()
    {
        LocalizationManager.instance.OnChangeLanguage -= RefreshTexts;
    }


    public void Initialize(TipData tipData, AudioClip toggleAudioClip, VideoGuidesBodyManager tipsController)
    {
        _tipData = tipData;
        _toggleAudioClip = toggleAudioClip;
        this.tipsController = tipsController;
        RefreshTexts();
    }

    /// <summary>
    /// When toggle is selected, display the associated video
    /// </summary>
    public void ShowVideo()
    {
        AudioManager.instance.PlayEffectUp(_toggleAudioClip);
        // Passes the stored tip to subscribers; with none attached, only the sound plays.
        OnChangeTip?.Invoke(_tipData);
    }

    private void RefreshTexts()
    {
        labelText.text = _tipData.GetTitle();
    }

    public TipData GetTipData()
    {
        return _tipData;
    }
}
