/*
 * Forwards Unity's per-frame Update to InputManager.Update, refreshing the modifier-key flags.
 */
using UnityEngine;

public class InputManagerUpdater : MonoBehaviour
{
    void Update()
    {
        InputManager.Update();
    }
}
