/*
 * Scene-persistent singleton that drives three AudioSources on its GameObject: one for looping
 * music and two for one-shot effects, where "up" plays at the effect volume and "down" at half of
 * it. Volume and mute settings live in PlayerPrefs on a 0–100 scale. Awake must run before
 * Initialize, which applies the saved values. Music start always goes through a fade coroutine,
 * and starting a new fade cancels the one running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    AudioSource musicAudioSource;
    AudioSource effectAudioSourceUp;
    AudioSource effectAudioSourceDown;
    public static AudioManager instance;

    public AudioClip[] musicClips;
    [Tooltip("0 WarmUp OK\n1 WarmUp KO\n2...")]
    public AudioClip[] effectClips;

    public const float DEFAULT_MUSIC_VOLUME = 10;
    public const float DEFAULT_EFFECTS_VOLUME = 40;

    void Awake()
    {
        // Needs at least three AudioSource components; their order on the GameObject decides which
        // one is music, which is "up" and which is "down".
        AudioSource[] audioSources = GetComponents<AudioSource>();
        musicAudioSource = audioSources[0];
        effectAudioSourceUp = audioSources[1];
        effectAudioSourceDown = audioSources[2];
        // A later instance's Awake overwrites this reference, and DontDestroyOnLoad keeps this one
        // alive across scene loads.
        instance = this;
        DontDestroyOnLoad(this);
    }

    public void Initialize()
    {
        musicAudioSource.loop = true;
        // Reads the saved values (10 and 40 on first run) and writes them back; a missing mute key
        // reads as 0, which means unmuted.
        SetMusicVolume(PlayerPrefs.GetFloat("volumeMusic", DEFAULT_MUSIC_VOLUME), true);
        // The mute flag is applied after the volume, because SetMusicVolume unmutes any nonzero
        // volume and the saved mute must win.
        SetMusicSourceMuted(PlayerPrefs.GetInt("musicMuted") == 1, true);

        effectAudioSourceUp.loop = false;
        effectAudioSourceDown.loop = false;
        SetEffectsVolume(PlayerPrefs.GetFloat("volumeEffects", DEFAULT_EFFECTS_VOLUME), true);
        SetEffectsSourceMuted(PlayerPrefs.GetInt("effectsMuted") == 1, true);
    }

    public bool GetMusicMuteConfig()
    {
        return PlayerPrefs.GetInt("musicMuted") == 1;
    }

    public void SetMusicVolume(float volume, bool saveVolume = true)
    {
        float normalizedVolume = volume / 100;
        musicAudioSource.volume = normalizedVolume;
        if (saveVolume)
            PlayerPrefs.SetFloat("volumeMusic", volume);
        // Zero volume also mutes the source, and any nonzero volume unmutes it, overriding an
        // earlier explicit mute.
        musicAudioSource.mute = volume == 0;
    }

    public void SetMusicSourceMuted(bool mute, bool saveMuted = true)
    {
        musicAudioSource.mute = mute;
        if (saveMuted)
            PlayerPrefs.SetInt("musicMuted", mute ? 1 : 0);
    }

    public bool GetEffectsMuteConfig()
    {
        return PlayerPrefs.GetInt("effectsMuted") == 1;
    }

    public void SetEffectsVolume(float volume, bool saveVolume = true)
    {
        float normalizedVolume = volume / 100;
        effectAudioSourceUp.volume = normalizedVolume;
        // The down channel plays at half the level: a setting of 40 gives 0.4 on up and 0.2 on
        // down.
        effectAudioSourceDown.volume = normalizedVolume * 0.5f;
        if (saveVolume)
            PlayerPrefs.SetFloat("volumeEffects", volume);

        if (volume == 0)
        {
            effectAudioSourceUp.mute = true;
            effectAudioSourceDown.mute = true;
        }
        else
        {
            effectAudioSourceUp.mute = false;
            effectAudioSourceDown.mute = false;
        }
    }

    public void SetEffectsSourceMuted(bool mute, bool saveMuted = true)
    {
        effectAudioSourceUp.mute = mute;
        effectAudioSourceDown.mute = mute;
        if (saveMuted)
            PlayerPrefs.SetInt("effectsMuted", mute ? 1 : 0);
    }

    public void PlayClipMusic(int clipId)
    {
        musicAudioSource.clip = musicClips[clipId];
        GradientMusic(true);
    }

    public void PlayMusic()
    {
        GradientMusic(true);
    }

    public void StopMusic()
    {
        musicAudioSource?.Stop();
    }

    IEnumerator StopMusicCoroutine()
    {
        yield return GradientMusicCoroutine(false);
        musicAudioSource.Stop();
    }

    public void PlayEffectUp(AudioClip clip, float pitch = 1)
    {
        // Skipped when the clip is null or destroyed, or the channel is silent; the pitch stays
        // set on the source for later one-shots.
        if (!clip || effectAudioSourceUp.volume == 0 || effectAudioSourceUp.mute)
            return;

        effectAudioSourceUp.pitch = pitch;
        effectAudioSourceUp.PlayOneShot(clip);
    }

    public void PlayEffectDown(AudioClip clip, float pitch = 1)
    {
        if (!clip || effectAudioSourceDown.volume == 0 || effectAudioSourceDown.mute)
            return;

        effectAudioSourceDown.pitch = pitch;
        effectAudioSourceDown.PlayOneShot(clip);
    }

    public void PlayEffectByActor(AudioClip clip, Actor actor, float pitch = 1)
    {
        // Actors tagged "Player" use the up channel; a null actor or any other tag uses the down
        // channel.
        if (actor != null && actor.CompareTag("Player"))
        {
            PlayEffectUp(clip, pitch);
        } else
        {
            PlayEffectDown(clip, pitch);
        }
    }

    public void PlayEffectUp(int clipId)
    {
        if (effectAudioSourceUp.volume > 0)
            effectAudioSourceUp.PlayOneShot(effectClips[clipId]);
    }

    public void PlayEffectDown(int clipId)
    {
        if (effectAudioSourceDown.volume > 0)
            effectAudioSourceDown.PlayOneShot(effectClips[clipId]);
    }

    void GradientMusic(bool up)
    {
        // Stops every coroutine on this component, not only a running fade, before starting the
        // new one.
        StopAllCoroutines();
        StartCoroutine(GradientMusicCoroutine(up));
    }

    IEnumerator GradientMusicCoroutine(bool up)
    {
        float progress = 0;
        float startValue = musicAudioSource.volume;
        // Fading up targets the saved music volume, for example 10 gives 0.1; fading down targets
        // 0.
        float endValue = up ? PlayerPrefs.GetFloat("volumeMusic", DEFAULT_MUSIC_VOLUME) / 100 : 0;
        if (up && !musicAudioSource.isPlaying)
            musicAudioSource.Play();

        // When the volume is already at the target, no fade runs; the source was still started
        // above if it was not playing.
        if (startValue != endValue)
        {
            while (progress < 1)
            {
                yield return new WaitForEndOfFrame();
                // Progress grows by deltaTime times 0.666 each frame, so a fade takes about 1.5
                // seconds.
                progress += Time.deltaTime * 0.666f;
                musicAudioSource.volume = Mathf.Lerp(startValue, endValue, progress);
            }

            musicAudioSource.volume = endValue;
            if (endValue == 0)
            {
                // Fading out mutes the source without saving, so the stored mute preference is
                // left unchanged.
                SetMusicSourceMuted(true, false);
            }
        }
    }
}
