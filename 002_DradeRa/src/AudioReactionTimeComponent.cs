/*
 * Runs the audio variant of the reaction test. When the manager calls SetChange, the attached
 * AudioSource plays and the timer starts, with no sprite change. Each Waiting poll then ends the
 * round on the first key press, and the round succeeds only when one of the two avatar spell keys
 * is down.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class AudioReactionTimeComponent : ReactionTimeComponent
{
    private KeyAction[] _keyMap;
    private AudioSource _source;
    private int _randomNum;

    public void Awake()
    {
        _source = GetComponent<AudioSource>();
        // Only these two actions count as a correct response; any other key still ends the round,
        // as a failure.
        _keyMap = new KeyAction[2] { KeyAction.evtCastAvatarSpell1, KeyAction.evtCastAvatarSpell2 };
    }

    public override string StartTraining(ResultData resultData)
    {
        resultData.trainingTitle = new TrainingTitle(TrainingKey.AUDIO_REACTION);
        _randomNum = UnityEngine.Random.Range(5, 10);
        return "TRAINING.REACTION_TIME.FLASH";
    }

    public override WaitingData Waiting()
    {
        WaitingData waitingData = new WaitingData();
        if (InputManager.GetKeysDown(true).Count > 0)
        {
            waitingData.roundHasEnded = true;
            waitingData.topLocalizationKey = "TRAINING.REACTION_TIME.WRONG_SOUND";
            foreach (var key in _keyMap)
            {
                if (InputManager.GetKeyDown(key))
                {
                    waitingData.isSuccessful = true;
                    waitingData.changeSprite = true;
                }
            }

            // The wrong-key message replaces the earlier key on failure, and the manager reads
            // topLocalizationKey only on failure, so this is the message shown.
            if (!waitingData.isSuccessful)
            {
                waitingData.topLocalizationKey = "TRAINING.REACTION_TIME.WRONG_KEY";
            }
        }

        return waitingData;
    }

    private void PlaySong()
    {
        float currentVolume = PlayerPrefs.GetFloat("volumeEffects", 0.5f);
        // A saved volume of zero is raised to 0.5, so the cue still plays when effects volume is
        // off.
        if (currentVolume == 0f)
        {
            currentVolume = 0.5f;
        }
        _source.volume = currentVolume;
        _source.Play();
    }

    public override ChangeData SetChange()
    {
        PlaySong();
        return new ChangeData
        {
            changeSprite = false,
            startCounter = true,
            topLocalizationKey = "TRAINING.REACTION_TIME.FLASH"
        };
    }

    public override void Initialize()
    {
    }
}
