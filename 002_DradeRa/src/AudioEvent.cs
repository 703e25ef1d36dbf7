/*
 * Lets a UI hook fire PlayEffectUp many times per frame, as drag events do, while the clip plays
 * at most once per frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AudioEvent : MonoBehaviour
{
    bool _isResetSound = true; // Avoid multiple play for dragEvent

    public void PlayEffectUp(AudioClip clip)
    {
        if (_isResetSound)
        {
            AudioManager.instance.PlayEffectUp(clip);
            _isResetSound = false;
        }
    }

    void LateUpdate()
    {
        // Runs after every Update-phase call in the frame and re-arms the flag, so the first call
        // in the next frame plays again.
        _isResetSound = true;
    }
}
