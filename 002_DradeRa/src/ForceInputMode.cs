/*
 * Forces the WASD movement setting to a chosen value while this component is enabled, and restores
 * the user's earlier setting when it is disabled. OnEnable saves the current setting and switches
 * only if it differs. OnDisable reverts only when OnEnable switched and the setting still differs.
 * A switch goes through the scene's PlayerInputDistributor when one exists; otherwise it writes
 * PlayerDB and reloads the key map. In both cases a SettingsPopUp, active or not, is then
 * refreshed if found.
 */
using UnityEngine;

/// <summary>
/// Order -1 makes Unity run this component's event functions before those of scripts at the default
/// order 0.
/// </summary>
[DefaultExecutionOrder(-1)]
public class ForceInputMode : MonoBehaviour
{
    public bool ForceWASD = true;
    private bool _previousWASDMode;
    /// <summary>
    /// True only when OnEnable actually changed the mode, so OnDisable never overwrites a setting
    /// it did not alter.
    /// </summary>
    private bool _hasSwitched;

    private void OnEnable()
    {
        _previousWASDMode = PlayerDB.userData.settings.UseWASDMovement;
        Debug.Log($"[ForceInputMode] OnEnable. Current User Setting WASD: {_previousWASDMode}. Forcing to: {ForceWASD}");

        if (_previousWASDMode != ForceWASD)
        {
            SwitchMode(ForceWASD);
            _hasSwitched = true;
        }
        else
        {
             Debug.Log($"[ForceInputMode] Already in desired mode ({ForceWASD}). No switch needed.");
             _hasSwitched = false;
        }
    }

    private void OnDisable()
    {
        Debug.Log($"[ForceInputMode] OnDisable. HasSwitched: {_hasSwitched}");
        if (_hasSwitched)
        {
            // Skips the revert when the setting already equals the saved value, for example after
            // it was changed back elsewhere.
            if (PlayerDB.userData.settings.UseWASDMovement != _previousWASDMode)
            {
                Debug.Log($"[ForceInputMode] Reverting to previous mode: {_previousWASDMode}");
                SwitchMode(_previousWASDMode);
            }
            _hasSwitched = false;
        }
    }

    private void SwitchMode(bool useWasd)
    {
        Debug.Log($"[ForceInputMode] Switching Mode to WASD: {useWasd}");
        var distributor = FindObjectOfType<PlayerInputDistributor>();
        if (distributor != null)
        {
            Debug.Log("[ForceInputMode] PlayerInputDistributor found. Calling SetMovementMode.");
            distributor.SetMovementMode(useWasd, true);
        }
        else
        {
             Debug.Log("[ForceInputMode] PlayerInputDistributor NOT found. Setting PlayerDB directly and reloading KeyMap.");
             PlayerDB.userData.settings.UseWASDMovement = useWasd;
             InputManager.LoadKeyMap();
        }

        // Try to update UI if it exists
        var settingsPopup = FindObjectOfType<SettingsPopUp>(true); // true to find inactive too
        if (settingsPopup != null)
        {
             Debug.Log("[ForceInputMode] SettingsPopUp found. Refreshing UI.");
             settingsPopup.RefreshMovementModeUI();
        }
        else
        {
             Debug.Log("[ForceInputMode] SettingsPopUp NOT found.");
        }
    }
}
