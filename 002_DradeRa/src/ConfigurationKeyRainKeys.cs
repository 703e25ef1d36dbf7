/*
 * Per-group toggles that decide which key actions appear in the key rain. They are backed by a
 * dictionary of action flags that is loaded from saved settings on enable and saved back on
 * disable. Each serialized ActionGroupUI pairs an action group with a label listing its keys and a
 * toggle. Flipping a toggle sets every action in that group to the toggle's state, while the
 * toggle shown on enable reflects only the group's first action.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ConfigurationKeyRainKeys : BaseConfigurationItem
{
    [SerializeField] private ActionGroupUI[] _keyGroups;
    
    //----------------------------------

    private Dictionary<KeyAction, bool> _warmupKeys;

    //----------------------------------

    public void OnEnable()
    {
        // The dictionary is reloaded on every enable, so edits left unsaved from an earlier
        // session are replaced by the stored flags.
        _warmupKeys =
            KeyCoordinationKeySpawns.GetKeyCoordinationActionsListFromSavedFlags();
        
        InitializeKeyGroupTexts();
        InitializeToggles();
    }

    public void OnDisable()
    {
        // Saving on disable persists changes whenever the panel closes, without needing an
        // explicit save.
        OnSave();
    }

    private void InitializeKeyGroupTexts()
    {
        foreach (ActionGroupUI actionGroupUI in _keyGroups)
        {
            actionGroupUI.keysText.text = "";
            string groupKeysText = "";
            foreach (KeyAction keyAction in InputManager.GetKeyActionsFromActionGroup(actionGroupUI.actionGroupID))
            {
                groupKeysText += KeyMapHelperUI.GetKeyAvailableActionUI(keyAction).ToString() + "     |     ";
            }

            // Trims the trailing separator. For keys Q and W the text "Q     |     W     |     "
            // is cut at the last '|', leaving "Q     |     W     ".
            groupKeysText = groupKeysText.Substring(0, groupKeysText.LastIndexOf('|'));
            actionGroupUI.keysText.text = groupKeysText;
        }    
    }
        
    private void InitializeToggles()
    {
        foreach (ActionGroupUI actionGroupUI in _keyGroups)
        {
            List<KeyAction> actionGroupKeyActions = InputManager.GetKeyActionsFromActionGroup(actionGroupUI.actionGroupID);
            // The group's first action stands for the whole group when the toggle state is set.
            actionGroupUI.toggle.isOn = _warmupKeys[actionGroupKeyActions[0]];
        }    
    }

    public void OnToggleKeyGroupId(Toggle toggle)
    {
        List<KeyAction> actionGroupKeyActions = InputManager.GetKeyActionsFromActionGroup(GetToggleActionGroup(toggle).actionGroupID);

        foreach (KeyAction action in actionGroupKeyActions)
        {
            // Every action in the group gets the same flag, which keeps the first-action reading
            // above consistent with the whole group.
            _warmupKeys[action] = toggle.isOn;
        }
    }

    private ActionGroupUI GetToggleActionGroup(Toggle toggle)
    {
        foreach (ActionGroupUI actionGroupUI in _keyGroups)
        {
            if(actionGroupUI.toggle == toggle)
                return actionGroupUI;
        }
            
        Debug.LogError(">>>Couldn't find toggle.");
        return default;
    }

    public void OnSave()
    {
        KeyCoordinationKeySpawns.SaveKeyRainFlagsFromDictionary(_warmupKeys);
        PlayerDB.SaveUserSettings();
    }

    [System.Serializable]
    private struct ActionGroupUI
    {
        public ActionGroupID actionGroupID;
        public TMP_Text keysText;
        public Toggle toggle;
    }
}
