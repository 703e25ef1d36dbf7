/*
 * Drives the main screen's footer: a version label, a volume toggle and buttons that open settings
 * or external forms in the browser. The toggle follows the audio manager's mute settings.
 * SettingsSoundUpdated runs on enable and whenever the settings popup reports a sound change, and
 * it saves the mute flags that SetVolumeOn later restores.
 */
using TMPro;
using UnityEngine;

public class MainFooter : MonoBehaviour
{
    public TextMeshProUGUI versionTMP;

    [Space]
    [SerializeField] private GameObject _volumeOn;
    [SerializeField] private GameObject _volumeOff;
    [SerializeField] private GameObject _feedbackPopup;
    
    
    private bool _oldMusicMuted;
    private bool _oldEffectsMuted;

    void Awake()
    {
        versionTMP.text = EasingUtil.GetVersion() + " - Early Access";
    }

    private void OnEnable()
    {
        SettingsSoundUpdated();
    }

    public void SettingsSoundUpdated()
    {
        if (AudioManager.instance == null)
            return;

        _oldMusicMuted = AudioManager.instance.GetMusicMuteConfig();
        _oldEffectsMuted = AudioManager.instance.GetEffectsMuteConfig();
        // When both channels are muted, the saved flags are reset to false, so turning volume back
        // on unmutes both instead of restoring the all-muted state.
        if (_oldMusicMuted && _oldEffectsMuted)
        {
            _oldMusicMuted = false;
            _oldEffectsMuted = false;
            _volumeOff.SetActive(true);
            _volumeOn.SetActive(false);
        }
        else
        {
            _volumeOn.SetActive(true);
            _volumeOff.SetActive(false);
        }
    }

    public void SetVolumeOn()
    {
        _volumeOn.SetActive(true);
        _volumeOff.SetActive(false);
        // Restores the flags saved by the last SettingsSoundUpdated; for example, muted music with
        // effects on stays that way.
        AudioManager.instance.SetMusicSourceMuted(_oldMusicMuted, true);
        AudioManager.instance.SetEffectsSourceMuted(_oldEffectsMuted, true);
    }

    public void SetVolumeOff()
    {
        _volumeOff.SetActive(true);
        _volumeOn.SetActive(false);
        AudioManager.instance.SetMusicSourceMuted(true, true);
        AudioManager.instance.SetEffectsSourceMuted(true, true);
    }
    
    public void OpenSettingsPopUp()
    {
        MainManager.instance.OpenSettingsPopUp();
    }

    public void OpenBugForms()
    {
        Application.OpenURL(SoftwareURLs.GetBugReportFormURL());
    }

    public void OpenFeedbackPopUp()
    {
        Application.OpenURL(SoftwareURLs.GetFeedbackFormURL());
    }

    public void OpenDiscordInvitation()
    {
        Application.OpenURL(SoftwareURLs.GetDiscordInviteURL());
    }
}
