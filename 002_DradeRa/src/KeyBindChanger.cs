/*
 * Lets the player rebind input actions from a panel of KeyItemController children. Awake collects
 * the items and the current key map, and InitializeKeyItems (run on Start, OnEnable and every
 * OnKeyMapLoaded event) redraws each item and wires its button to ClicKeyItem. Clicking an item
 * opens the popup and starts listening. Update then waits for a full release, gathers the next
 * press, and ChangeKeyBinds turns it into a KeyBind, taking it away from any action that already
 * held it. ClosePopUp ends listening, and UnbindKeys clears the selected slot.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class KeyBindChanger : MonoBehaviour
{
    private KeyItemController[] keyItems;
    public GameObject popUpKeyParent;
    public TextMeshProUGUI popUpKeyTMP;
    private KeyItemController _keyItemSelected;
    private KeyCast[] _keyMap;
    private List<int> _keyActionsId = new List<int>();
    private bool _listeningForKeys = false;
    public bool isChangingBinding { get => _listeningForKeys; }
    private KeyAction _actionToChange;
    private bool _waitingForRelease;
    private readonly List<KeyCode> _heldModifiers = new List<KeyCode>();

    void Awake()
    {
        _keyMap = InputManager.GetCurrentKeyMap();
        keyItems = GetComponentsInChildren<KeyItemController>(true);
        for (int i = 0, length = keyItems.Length; i < length; i++)
        {
            _keyActionsId.Add((int)keyItems[i].keyActionId);
        }
    }
    void Start()
    {
        InitializeKeyItems();
    }
    void OnEnable()
    {
        InputManager.OnKeyMapLoaded += RefreshKeyMap;
        RefreshKeyMap();
    }
    void OnDisable()
    {
        InputManager.OnKeyMapLoaded -= RefreshKeyMap;
    }
    void Update()
    {
        if (!_listeningForKeys) return;
        List<KeyCode> keys = InputManager.GetKeys(false);
        // The click or key that opened the popup is still down at first, so nothing is captured
        // until GetKeys reports no keys at all.
        if (_waitingForRelease)
        {
            if (keys.Count == 0)
                _waitingForRelease = false;
            return;
        }
        FilterMouseButtonsIfOverUI(keys);
        // On full release, a combination made only of modifiers (such as Shift pressed alone) is
        // bound. The list is copied because _heldModifiers is cleared on the next line.
        if (keys.Count == 0)
        {
            if (_heldModifiers.Count > 0)
                ChangeKeyBinds(_actionToChange, new List<KeyCode>(_heldModifiers), _keyItemSelected.bindingIndex);
            _heldModifiers.Clear();
        }
        else if (keys.TrueForAll(IsModifier))
        {
            // While only modifiers are down they are collected without duplicates, so binding
            // waits for either a normal key or a release.
            foreach (KeyCode key in keys)
                if (!_heldModifiers.Contains(key))
                    _heldModifiers.Add(key);
        }
        else
        {
            // A non-modifier key binds at once. The keys list already holds any modifiers pressed
            // at the same time.
            _heldModifiers.Clear();
            ChangeKeyBinds(_actionToChange, keys, _keyItemSelected.bindingIndex);
        }
    }

    private static bool IsModifier(KeyCode key) =>
        key == KeyCode.LeftAlt || key == KeyCode.RightAlt ||
        key == KeyCode.LeftShift || key == KeyCode.RightShift ||
        key == KeyCode.LeftControl || key == KeyCode.RightControl;

    /// <summary>
    /// Mouse buttons are dropped when the topmost UI raycast hit sits under a Button, such as the
    /// popup's unbind button, so pressing it is not recorded as a binding. Only the first raycast
    /// result is checked.
    /// </summary>
    private void FilterMouseButtonsIfOverUI(List<KeyCode> keys)
    {
        if (!keys.Contains(KeyCode.Mouse0) && !keys.Contains(KeyCode.Mouse1) && !keys.Contains(KeyCode.Mouse2))
            return;
        if (EventSystem.current == null)
            return;
        PointerEventData ped = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(ped, results);
        if (results.Count > 0)
        {
            Button btn = results[0].gameObject.GetComponentInParent<Button>();
            if (btn != null)
            {
                keys.Remove(KeyCode.Mouse0);
                keys.Remove(KeyCode.Mouse1);
                keys.Remove(KeyCode.Mouse2);
            }
        }
    }

    /// <summary>
    /// Returns the first item that matches both the action and the binding slot, or null.
    /// SetKeyGraphicsByKeyAction returns early on null.
    /// </summary>
    private KeyItemController GetKeyItemControllerByKeyAction(KeyAction keyAction, int bindingIndex)
    {
        KeyItemController ret = null;
        foreach (var key in keyItems)
        {
            if (key.keyActionId == keyAction && key.bindingIndex == bindingIndex)
            {
                ret = key;
                break;
            }
        }
        return ret;
    }

    private void SetKeyGraphicsByKeyAction(KeyItemController key, KeyAction keyAction)
    {
        if(key == null) return;
        KeyCast keyCast = InputManager.GetKeyCastByAction(keyAction);
        key.SetKeyGraphics( KeyMapHelperUI.GetKeyActionUI(keyAction, key.bindingIndex, false) );
    }
    /** Funcion usada en DevSettingButtons */
    public void ResetValues()
    {
        InputManager.LoadDefaultKeyMap();
        RefreshKeyMap();
    }
    public void RefreshKeyMap()
    {
        _keyMap = InputManager.GetCurrentKeyMap();
        InitializeKeyItems();
    }
    /** Funcion usada en DevSettingButtons */
    public void RefreshValues()
    {
        InitializeKeyItems();
    }
    private void InitializeKeyItems()
    {
        int i = 0;
        int length = keyItems.Length;
        for (; i < length; i++)
        {
            var localKeyItem = keyItems[i];
            // _keyMap is indexed by the integer value of the action, so it needs an entry for each
            // action an item uses.
            var cast = _keyMap[(int)localKeyItem.keyActionId];
            localKeyItem.SetSmartCastToggle(cast.smartCast);
            SetKeyGraphicsByKeyAction(localKeyItem, localKeyItem.keyActionId);
            Button btn = localKeyItem.GetComponent<Button>();
            if (btn != null)
            {
                // Clearing listeners first keeps repeated refreshes from stacking click handlers.
                // localKeyItem gives each lambda its own item.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => ClicKeyItem(localKeyItem));
            }
        }
    }
    public void ClicKeyItem(KeyItemController keyItem)
    {
        _keyItemSelected = keyItem;
        string keybindName = InputManager.GetKeybindName(keyItem.keyActionId);
        if (keyItem.bindingIndex == 1)
        {
            var cast = InputManager.GetKeyCastByAction(keyItem.keyActionId);
            var uicast = KeyMapHelperUI.GetKeyActionUI(cast.keyAction, 0, false);
        }

        // When the display name is only the enum name, the item's own binding text is used
        // instead, if it has one.
        if (keybindName == keyItem.keyActionId.ToString() && keyItem.keyActionBindingText != null)
        {
            keybindName = keyItem.keyActionBindingText.GetText();
        }
        keybindName = $"({keybindName})";
        if (popUpKeyTMP != null)
            popUpKeyTMP.text = keybindName;
        if (popUpKeyParent != null)
            popUpKeyParent.SetActive(true);
        _listeningForKeys = true;
        _waitingForRelease = true;
        _heldModifiers.Clear();
        _actionToChange = keyItem.keyActionId;
    }

    private void ChangeKeyBinds(KeyAction keyAction, List<KeyCode> keyCodes, int bindingIndex)
    {
        
        // The movement mode comes from the open popup's draft if there is one, and from saved
        // settings otherwise.
        bool draftWasd = PlayerDB.userData.settings.UseWASDMovement;
        var settingsPopUp = GetComponentInParent<SettingsPopUp>(true);
        if (settingsPopUp != null)
            draftWasd = settingsPopUp.IsDraftMovementModeWasd();
        bool hasModifier = keyCodes.Exists(IsModifier);
        // A left or right click with no modifier is ignored in mouse-movement mode. Listening goes
        // on and the popup stays open.
        if ((keyCodes.Contains(KeyCode.Mouse0) || keyCodes.Contains(KeyCode.Mouse1)))
        {
            if (!draftWasd && !hasModifier)
                return;
        }
        
        KeyCode _keyCode = KeyCode.None;
        // Slots are 0 Alt, 1 Control, 2 Shift. _keyCode ends as the last non-modifier key. A
        // modifier is kept only when no normal key follows: [LeftShift, A] gives A with Shift set,
        // while [LeftShift] gives LeftShift with Shift set.
        bool[] modKey = new bool[3];
        foreach (var key in keyCodes)
        {
            if (key == KeyCode.RightAlt || key == KeyCode.LeftAlt || key == KeyCode.RightControl || key == KeyCode.LeftControl || key == KeyCode.RightShift || key == KeyCode.LeftShift)
            {
                if (key == KeyCode.LeftAlt || key == KeyCode.RightAlt)
                 modKey[0] = true;
                else if (key == KeyCode.LeftControl || key == KeyCode.RightControl)
                 modKey[1] = true;
                else
                modKey[2] = true;
                
                if (_keyCode == KeyCode.None)
                    _keyCode = key;
                continue;
            }
            _keyCode = key;
        }
        if (_keyCode == KeyCode.None)
            return;
        var keybind = new KeyBind(_keyCode, modKey);
        var tempKey = InputManager.GetKeyActionByKeyBind(keybind);
        var tempBindingIndex = InputManager.GetBindingIndex( keybind, keyAction );
        // When another action already uses this combination, it is unbound from that slot and its
        // item is redrawn, so one combination drives one action.
        if(tempKey != KeyAction.none)
        {
            InputManager.UnbindKey(tempKey, tempBindingIndex, true); 
            SetKeyGraphicsByKeyAction(GetKeyItemControllerByKeyAction(tempKey, tempBindingIndex), tempKey);
        }
        InputManager.SetKeyBind(keyAction, keybind, bindingIndex, false);
        SetKeyGraphicsByKeyAction(_keyItemSelected, keyAction);
        ClosePopUp();
    }
    /** Function is called in SettingsMenu - SettingsPopUp.prefab/UnbindButton */
    public void UnbindKeys()
    {
        // Relies on _actionToChange and _keyItemSelected from the last ClicKeyItem. ClosePopUp
        // resets the action to none afterwards.
        InputManager.UnbindKey(_actionToChange, _keyItemSelected.bindingIndex, true);
        SetKeyGraphicsByKeyAction(_keyItemSelected, _actionToChange);
        ClosePopUp();
    }
    public void ClosePopUp()
    {
        _listeningForKeys = false;
        _actionToChange = KeyAction.none;
        popUpKeyParent.SetActive(false);
    }
    public void OnToggleSmartCastItem(KeyItemController keyItem)
    {
        // Passes the toggle's current state for the item's action straight to InputManager.
        InputManager.SetSmartCast( keyItem.keyActionId, keyItem.smartCastToggle.isOn );
    }
}
