/*
 * Plays a hit sound for the owner and spawns a short-lived particle at the hit position, each only
 * when assigned.
 */
using System;
using UnityEngine;

[Serializable]
public struct VisualSoundEffects
{
    public AudioClip hitAudioClip;
    public GameObject onHitParticle;
    public RangeValues pitchValues;

    public void PlayEffects(Transform hitTransform, Actor owner, bool randomPitch = false)
    {
        // An unset range (0 to 0) falls back to 0 to 1.5.
        float pitchValue = (pitchValues.Max > 0f ? pitchValues : new RangeValues(0, 1.5f)).GetValueInRange();
        
        if (hitAudioClip)
        {
            // The pitch is drawn on every call but used only when randomPitch is set; otherwise
            // the clip plays at pitch 1.
            if (randomPitch)
            {
                AudioManager.instance.PlayEffectByActor(hitAudioClip, owner, pitchValue);
            }
            else
            {
                AudioManager.instance.PlayEffectByActor(hitAudioClip, owner, 1f);
            }
        }

        if (onHitParticle)
        {
            // The spawned copy is destroyed one second later.
            GameObject.Destroy(GameObject.Instantiate(onHitParticle, hitTransform.position, Quaternion.identity), 1.0f);
        }
    }
}
