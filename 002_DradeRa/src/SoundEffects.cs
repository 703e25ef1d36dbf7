/*
 * Plays the spawn clip, when one is assigned, for the owner at normal pitch.
 */
using System;
using UnityEngine;

[Serializable]
public struct SoundEffects
{
    public AudioClip spawnAudioClip;

    public void PlayEffect(Actor owner)
    {
        if (spawnAudioClip)
        {
            AudioManager.instance.PlayEffectByActor(spawnAudioClip, owner, 1f);
        }
    }
}
