/*
 * Keeps the player's key bindings as one KeyCast array indexed by KeyAction value, and answers
 * per-action queries such as whether an action's keys went down this frame. LoadKeyMap must run
 * before any lookup: it copies the input settings from PlayerDB.userData.settings into static
 * fields and picks the classic or WASD map. It builds defaults from the two tables when that map
 * is missing, and resizes the map when its length no longer matches the KeyAction enum. After
 * loading, the live array is the same object held in settings, so edits through SetKeyBind or
 * SetSmartCast take effect at once, and SaveSettings persists them through PlayerDB. Serialize and
 * Deserialize convert both maps to nested string-keyed dictionaries and back, and the label
 * methods build the text shown for bindings and actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class InputManager
{
    /// <summary>
    /// Raised after the live map is replaced or edited: at the end of LoadKeyMap and ResetKeyMap,
    /// and by every SetKeyBind call whether or not it saves. Handlers run before those methods
    /// return, so they see the new bindings.
    /// </summary>
    public static event Delegates.VoidVoidDelegate OnKeyMapLoaded;

    /// <summary>
    /// Refreshes the three modifier flags from Unity's Input state; either the left or the right
    /// key sets a flag. InputManagerUpdater calls this from its own Update each frame. Slot order
    /// is Alt, Ctrl, Shift, the same order GetKeyCodeStringByAction assumes for
    /// KeyBind.additionalKeys.
    /// </summary>
    public static void Update()
    {
        additionalKeysPressed[0] = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        additionalKeysPressed[1] = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
        additionalKeysPressed[2] = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    /// <summary>
    /// Looks only at the first bind's main key, so a cast bound solely on its second bind reports
    /// false. Reads the live map, so LoadKeyMap must have run.
    /// </summary>
    public static bool IsKeyCastBound(KeyAction keyAction)
    {
        KeyCast keycast = GetKeyCastByAction(keyAction);
        return keycast.firstKeyBind.mainKey != KeyCode.None && keycast.firstKeyBind.mainKey != 0;
    }

    /// <summary>
    /// Builds a label such as "LCtrl + LShift + Q" from the first bind, or from the second when the
    /// first has no main key. Modifier flags are read by index (0 Alt, 1 Ctrl, 2 Shift) and printed
    /// before the main key in that order, each followed by " + ".
    /// </summary>
    public static string GetKeyCodeStringByAction(KeyAction keyAction)
    {
        string text = "";
        KeyCast keycast = GetKeyCastByAction(keyAction);
        KeyBind keybind = keycast.firstKeyBind.mainKey != KeyCode.None ? keycast.firstKeyBind : keycast.secondKeyBind;
        KeyCode mainKey = keybind.mainKey;
        for (int i = 0; i < keybind.additionalKeys.Length; i++)
        {
            // A modifier that is itself the main key is not printed twice: with main key LeftShift
            // and the Shift flag set, the result is just "LShift".
            if (i == 0 && (mainKey == KeyCode.LeftAlt || mainKey == KeyCode.RightAlt)) continue;
            if (i == 1 && (mainKey == KeyCode.LeftControl || mainKey == KeyCode.RightControl)) continue;
            if (i == 2 && (mainKey == KeyCode.LeftShift || mainKey == KeyCode.RightShift)) continue;

            // Every modifier is named by its left variant, since the flag does not record which
            // side was bound.
            KeyCode keyCodeAlt = KeyCode.None;
            switch (i)
            {
                case 0:
                    keyCodeAlt = KeyCode.LeftAlt;
                    break;
                case 1:
                    keyCodeAlt = KeyCode.LeftControl;
                    break;
                case 2:
                    keyCodeAlt = KeyCode.LeftShift;
                    break;
                default:
                    break;
            }
            if (keybind.additionalKeys[i])
            {
                text += GetKeyCodeString(keyCodeAlt) + " + ";
            }
        }
        // The main key comes last; if GetKeyCodeString has no label for it, the result ends right
        // after the last " + ".
        text += GetKeyCodeString(mainKey);
        return text;
    }

    /// <summary>
    /// Short labels for key-binding UI. Any key not listed logs an error and returns an empty
    /// string, so a new default key needs a case here too.
    /// </summary>
    public static string GetKeyCodeString(KeyCode keyCode)
    {
        string keyCodeString = "";
        // Only the "es" suffix changes any label here: Backquote shows as "Ñ" under es and ";"
        // otherwise, and Equals as "+" or "=". LocalizationManager.instance must exist even for
        // keys whose label does not depend on language.
        string lang = LocalizationManager.instance.GetCurrentLanguageLocalizationSufix();
        
        switch (keyCode)
        {
            case KeyCode.None:
                keyCodeString = "None";
                break;
            case KeyCode.Less:
                keyCodeString = "<";
                break;
            case KeyCode.Greater:
                keyCodeString = ">";
                break;
            case KeyCode.Tab:
                keyCodeString = "Tab";
                break;
            case KeyCode.Backquote:
                keyCodeString = lang == "es" ? "Ñ" : ";";
                break;
            case KeyCode.Comma:
                keyCodeString = ",";
                break;
            case KeyCode.Equals:
                keyCodeString = lang == "es" ? "+" : "=";
                break;
            case KeyCode.Quote:
                keyCodeString = "´";
                break;
            case KeyCode.Semicolon:
                keyCodeString = "[";
                break;
            case KeyCode.Backslash:
                keyCodeString = "'\\'";
                break;
            case KeyCode.CapsLock:
                keyCodeString = "CapsLk";
                break;
            case KeyCode.LeftAlt:
                keyCodeString = "LAlt";
                break;
            case KeyCode.RightAlt:
                keyCodeString = "RAlt";
                break;
            case KeyCode.LeftShift:
                keyCodeString = "LShift";
                break;
            case KeyCode.RightShift:
                keyCodeString = "RShift";
                break;
            case KeyCode.LeftControl:
                keyCodeString = "LCtrl";
                break;
            case KeyCode.RightControl:
                keyCodeString = "RCtrl";
                break;
            case KeyCode.Space:
                keyCodeString = "Space";
                break;
            case KeyCode.Mouse0:
                keyCodeString = "MB1";
                break;
            case KeyCode.Mouse1:
                keyCodeString = "MB2";
                break;
            case KeyCode.Mouse2:
                keyCodeString = "MMB";
                break;
            case KeyCode.Mouse3:
                keyCodeString = "MB4";
                break;
            case KeyCode.Mouse4:
                keyCodeString = "MB5";
                break;
            case KeyCode.Alpha0:
            case KeyCode.Alpha1:
            case KeyCode.Alpha2:
            case KeyCode.Alpha3:
            case KeyCode.Alpha4:
            case KeyCode.Alpha5:
            case KeyCode.Alpha6:
            case KeyCode.Alpha7:
            case KeyCode.Alpha8:
            case KeyCode.Alpha9:
                // Strips the enum prefix, so Alpha3 becomes "3".
                keyCodeString = keyCode.ToString().Replace("Alpha", "");
                break;
            case KeyCode.A:
            case KeyCode.B:
            case KeyCode.C:
            case KeyCode.D:
            case KeyCode.E:
            case KeyCode.F:
            case KeyCode.G:
            case KeyCode.H:
            case KeyCode.I:
            case KeyCode.J:
            case KeyCode.K:
            case KeyCode.L:
            case KeyCode.M:
            case KeyCode.N:
            case KeyCode.O:
            case KeyCode.P:
            case KeyCode.Q:
            case KeyCode.R:
            case KeyCode.S:
            case KeyCode.T:
            case KeyCode.U:
            case KeyCode.V:
            case KeyCode.W:
            case KeyCode.X:
            case KeyCode.Y:
            case KeyCode.Z:
            case KeyCode.F1:
            case KeyCode.F2:
            case KeyCode.F3:
            case KeyCode.F4:
            case KeyCode.F5:
            case KeyCode.F6:
            case KeyCode.F7:
            case KeyCode.F8:
            case KeyCode.F9:
            case KeyCode.F10:
            case KeyCode.F11:
            case KeyCode.Home:
            case KeyCode.Return:
            case KeyCode.UpArrow:
            case KeyCode.DownArrow:
            case KeyCode.LeftArrow:
            case KeyCode.RightArrow:
                // These keys use their enum names unchanged, for example "F10", "Return" or
                // "UpArrow".
                keyCodeString = keyCode.ToString();
                break;
            default:
                keyCodeString = "";
                Debug.LogError(string.Format(">>> GetKeyCodeUI: KeyCode {0} not found.", keyCode));
                break;
        }
        return keyCodeString;
    }

    /// <summary>
    /// Returns localized labels for the numbered spell, summoner-spell and item actions and for the
    /// vision item. Any other action returns its raw enum name, such as "evtCameraSnap".
    /// </summary>
    public static string GetKeybindName(KeyAction keyAction)
    {
        string text = "";
        string keyActionString = keyAction.ToString();

        switch (keyAction)
        {
            case KeyAction.evtCastSpell1:
            case KeyAction.evtCastSpell2:
            case KeyAction.evtCastSpell3:
            case KeyAction.evtCastSpell4:
                // The number is the last character of the enum name, so evtCastSpell3 gives the
                // localized spell word followed by " 3". Only one character is taken, so this
                // works while the numbered actions stay single-digit.
                text = LocalizationManager.instance.GetLocalizedValue("COMMON.SPELL") + " " + keyActionString[keyActionString.Length - 1];
                break;
            case KeyAction.evtCastAvatarSpell1:
            case KeyAction.evtCastAvatarSpell2:
                text = LocalizationManager.instance.GetLocalizedValue("COMMON.SUMMONER_SPELL") + " " +
                      keyActionString[keyActionString.Length - 1];
                break;
            case KeyAction.evtUseItem1:
            case KeyAction.evtUseItem2:
            case KeyAction.evtUseItem3:
            case KeyAction.evtUseItem4:
            case KeyAction.evtUseItem5:
            case KeyAction.evtUseItem6:
                text = LocalizationManager.instance.GetLocalizedValue("COMMON.ITEM") + " " + keyActionString[keyActionString.Length - 1];
                break;
            case KeyAction.evtUseVisionItem:
                text = LocalizationManager.instance.GetLocalizedValue("COMMON.TRINKET");
                break;
            default:
                text = keyActionString;
                break;
        }

        return text;
    }

    #region Serialization

    /// <summary>
    /// Writes both layouts, whichever one is active, under "Inputs" and "InputsWASD". These are the
    /// keys Deserialize and DeserializeKeyMap look for.
    /// </summary>
    public static void Serialize(Dictionary<string, object> settingsDictionary)
    {
        SerializeKeyMap(PlayerDB.userData.settings.keyMapping, settingsDictionary, "Inputs");
        SerializeKeyMap(PlayerDB.userData.settings.keyMappingWASD, settingsDictionary, "InputsWASD");
    }

    /// <summary>
    /// Turns each KeyCast into a nested dictionary keyed by its action name. Key codes are stored
    /// as enum names, and the modifier flags as the bool array itself.
    /// </summary>
    public static void SerializeKeyMap(KeyCast[] mapping, Dictionary<string, object> settingsDictionary, string keyName)
    {
        // A null map adds no entry, so a later Deserialize finds the key missing and rebuilds that
        // layout from defaults.
        if (mapping == null) return;

        Dictionary<string, object> keyCastsDict = new Dictionary<string, object>();
        foreach (KeyCast k in mapping)
        {
            KeyCast keyCast = k;
            Dictionary<string, object> keyCastDict = new Dictionary<string, object>();
            keyCastDict.Add("KeyAction", keyCast.keyAction.ToString());
            Dictionary<string, object> firstKeyBind = new Dictionary<string, object>();
            firstKeyBind.Add("mainKey", keyCast.firstKeyBind.mainKey.ToString());
            firstKeyBind.Add("additionalKeys", keyCast.firstKeyBind.additionalKeys);
            Dictionary<string, object> secondKeyBind = new Dictionary<string, object>();
            secondKeyBind.Add("mainKey", keyCast.secondKeyBind.mainKey.ToString());
            secondKeyBind.Add("additionalKeys", keyCast.secondKeyBind.additionalKeys);
            keyCastDict.Add("firstKeyBind", firstKeyBind);
            keyCastDict.Add("secondKeyBind", secondKeyBind);
            keyCastDict.Add("smartCast", keyCast.smartCast);
            keyCastDict.Add("ignoreAdditionalKeys", keyCast.ignoreAdditionalKeys);
            // Dictionary.Add throws on a repeated key, so two entries with the same action in one
            // map make serialization fail.
            keyCastsDict.Add(keyCast.keyAction.ToString(), keyCastDict);
        }
        // Also uses Add, so writing the same keyName twice into one dictionary throws
        // ArgumentException.
        settingsDictionary.Add(keyName, keyCastsDict);
    }

    /// <summary>
    /// Replaces both stored layouts in PlayerDB, and a missing key gives that layout its defaults.
    /// The live map is not touched, so LoadKeyMap has to run afterwards for the new bindings to
    /// take effect.
    /// </summary>
    public static void Deserialize(Dictionary<string, object> settingsDictionary)
    {
        if (settingsDictionary.ContainsKey("Inputs"))
        {
            PlayerDB.userData.settings.keyMapping = DeserializeKeyMap(settingsDictionary, "Inputs");
        }
        else
        {
            PlayerDB.userData.settings.keyMapping = CreateDefaultKeyMap(false);
        }

        if (settingsDictionary.ContainsKey("InputsWASD"))
        {
            PlayerDB.userData.settings.keyMappingWASD = DeserializeKeyMap(settingsDictionary, "InputsWASD");
        }
        else
        {
            PlayerDB.userData.settings.keyMappingWASD = CreateDefaultKeyMap(true);
        }
    }

    /// <summary>
    /// Expects the shape written by SerializeKeyMap. An unknown action returns the default map; an
    /// unknown key name makes Enum.Parse throw, as does more than three modifier flags.
    /// </summary>
    public static KeyCast[] DeserializeKeyMap(Dictionary<string, object> settingsDictionary, string keyName)
    {
        // Same fallback as Deserialize. The layout is chosen by comparing keyName with
        // "InputsWASD", so any other missing name yields the classic defaults.
        if (!settingsDictionary.ContainsKey(keyName))
        {
            return CreateDefaultKeyMap(keyName == "InputsWASD");
        }
        Dictionary<string, object> keyCastsDict = FSConverter.ToDictionary(keyName, settingsDictionary);
        List<KeyCast> keyCastList = new List<KeyCast>();
        int index = 0;
        // Each value must be a string-keyed dictionary holding firstKeyBind and secondKeyBind
        // entries; if either is missing, the indexer throws KeyNotFoundException.
        foreach (Dictionary<string, object> keyCastDict in keyCastsDict.Values)
        {
            KeyCast keyCast = new KeyCast();
            // One unparsable action name abandons the whole saved map, not just that entry, and
            // returns the layout defaults.
            if (!Enum.TryParse(FSConverter.ToString("KeyAction", keyCastDict), out KeyAction parsedAction))
            {
                return CreateDefaultKeyMap(keyName == "InputsWASD");
            }
            keyCast.keyAction = parsedAction;

            Dictionary<string, object> firstKeyBindDict = (Dictionary<string, object>)keyCastDict["firstKeyBind"];
            KeyBind firstKeyBind = new KeyBind();
            // The name must match a KeyCode member exactly as SerializeKeyMap wrote it, because
            // this Enum.Parse overload is case-sensitive.
            firstKeyBind.mainKey = Enum.Parse<KeyCode>(FSConverter.ToString("mainKey", firstKeyBindDict).ToString());
            // Flags start false, so a saved list shorter than three leaves the remaining modifiers
            // unset. The cast below requires the stored flags to come back as a List of objects
            // holding bools.
            firstKeyBind.additionalKeys = new bool[3];
            int l = 0;
            foreach (var boolValue in (List<object>)firstKeyBindDict["additionalKeys"])
            {
                firstKeyBind.additionalKeys[l] = (bool)boolValue;
                l++;
            }

            Dictionary<string, object> secondKeyBindDict = (Dictionary<string, object>)keyCastDict["secondKeyBind"];
            KeyBind secondKeyBind = new KeyBind();
            secondKeyBind.mainKey = Enum.Parse<KeyCode>(FSConverter.ToString("mainKey", secondKeyBindDict).ToString());
            secondKeyBind.additionalKeys = new bool[3];
            l = 0;
            foreach (var boolValue in (List<object>)secondKeyBindDict["additionalKeys"])
            {
                secondKeyBind.additionalKeys[l] = (bool)boolValue;
                l++;
            }
            keyCast.firstKeyBind = firstKeyBind;
            keyCast.secondKeyBind = secondKeyBind;
            keyCast.smartCast = FSConverter.ToBool("smartCast", keyCastDict);
            keyCast.ignoreAdditionalKeys = FSConverter.ToBool("ignoreAdditionalKeys", keyCastDict);

            keyCastList.Add(keyCast);

            index++;
        }
        // Sorting by action puts each entry at the index of its own enum value when every action
        // appears exactly once, which the index lookups rely on. A saved map missing some actions
        // comes back shorter; LoadKeyMap then sees the length mismatch and runs
        // UpdateKeyMapVersion.
        return keyCastList.OrderBy(x => x.keyAction).ToArray();
    }

    #endregion

    #region KeyMapping

    /// <summary>
    /// Writes by enum index, so _keyMapping must already be sized for the enum.
    /// </summary>
    private static void SetKeyCast(KeyAction keyAction, KeyCast keyCast)
    {
        _keyMapping[(int)keyAction] = keyCast;
    }

    /// <summary>
    /// Clears both binds of every entry in the live array and leaves the action and smartCast as
    /// they were. It neither saves nor raises OnKeyMapLoaded; callers do that if needed.
    /// </summary>
    public static void UnbindAllKeys()
    {
        for (int i = 0; i < _keyMapping.Length; i++)
        {
            _keyMapping[i].firstKeyBind = KeyBind.UnboundKey;
            _keyMapping[i].secondKeyBind = KeyBind.UnboundKey;
        }
    }

    /// <summary>
    /// Indexes by enum value, assuming entry i holds action i. Throws NullReferenceException before
    /// LoadKeyMap has set _keyMapping, and IndexOutOfRangeException for a value outside the array.
    /// </summary>
    public static KeyCast GetKeyCastByAction(KeyAction keyAction)
    {
        return _keyMapping[(int)keyAction];
    }

    /// <summary>
    /// Returns the first entry in array order whose first or second bind matches by KeyBind's ==
    /// operator. If two actions share a bind, the lower-indexed one wins; KeyAction.none is
    /// returned when nothing matches.
    /// </summary>
    public static KeyAction GetKeyActionByKeyBind(KeyBind keyBind)
    {
        foreach (var key in _keyMapping)
        {
            if (key.firstKeyBind == keyBind || key.secondKeyBind == keyBind)
            {
                return key.keyAction;
            }
        }
        return KeyAction.none;
    }

    /// <summary>
    /// Scans every entry and reports which slot held the match: 0 for a first bind, 1 for a second,
    /// -1 if no entry has it. The first entry in array order that matches decides the answer.
    /// </summary>
    public static int GetBindingIndex(KeyBind keyBind, KeyAction keyAction)
    {
        for (int i = 0; i < _keyMapping.Length; i++)
        {
            if (_keyMapping[i].firstKeyBind == keyBind)
            {
                return 0;
            }
            if (_keyMapping[i].secondKeyBind == keyBind)
            {
                return 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the live array itself, not a copy. Changing its entries changes the active bindings
    /// and, after LoadKeyMap, the array stored in settings.
    /// </summary>
    public static KeyCast[] GetCurrentKeyMap()
    {
        return _keyMapping;
    }

    /// <summary>
    /// Copies each entry's action, in array order, into a new array of the same length.
    /// </summary>
    public static KeyAction[] GetKeyActionMap()
    {
        var keyCasts = GetCurrentKeyMap();
        KeyAction[] keyActions = new KeyAction[keyCasts.Length];
        for (int i = 0; i < keyActions.Length; i++)
        {
            keyActions[i] = keyCasts[i].keyAction;
        }
        return keyActions;
    }

    /// <summary>
    /// Covers six slots; any other SpellSlotID makes the dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public static KeyAction GetSpellSlotKeyAction(SpellSlotID spellSlotID)
    {
        return _spellSlotsKeyActions[spellSlotID];
    }

    /// <summary>
    /// The down, up, pressed and held tests are done by the KeyCast entry for the action; this
    /// class only picks the entry by enum index.
    /// </summary>
    public static bool GetKeyDown(KeyAction keyAction)
    {
        return _keyMapping[(int)keyAction].IsDown();
    }

    public static bool GetKeyUp(KeyAction keyAction)
    {
        return _keyMapping[(int)keyAction].IsUp();
    }

    public static bool GetKey(KeyAction keyAction)
    {
        return _keyMapping[(int)keyAction].IsPressed();
    }
     public static bool GetKeyHeld(KeyAction keyAction)
    {
        return _keyMapping[(int)keyAction].IsHeld();
    }
    /// <summary>
    /// Lists, in KeyCodesAllowed order, the allowed keys that went down this frame. Each
    /// KeyCodesAllowed value is cast straight to KeyCode, so its numeric values must equal the
    /// matching KeyCode values. With ignoreAdditionalKeys set, the six Alt, Ctrl and Shift codes
    /// are skipped.
    /// </summary>
    public static List<KeyCode> GetKeysDown(bool ignoreAdditionalKeys = false)
    {
        List<KeyCode> keyCodes = new List<KeyCode>();
        foreach (var keyCode in Enum.GetValues(typeof(KeyCodesAllowed)))
        {
            if (ignoreAdditionalKeys && additionalKeys.Contains((KeyCode)keyCode)) continue;
            if (Input.GetKeyDown((KeyCode)keyCode))
            {
                keyCodes.Add((KeyCode)keyCode);
            };
        }
        return keyCodes;
    }

    /// <summary>
    /// Same scan as GetKeysDown but with Input.GetKey, so a held key appears in every frame it
    /// stays down, not just the first.
    /// </summary>
    public static List<KeyCode> GetKeys(bool ignoreAdditionalKeys = false)
    {
        List<KeyCode> keyCodes = new List<KeyCode>();
        foreach (var keyCode in Enum.GetValues(typeof(KeyCodesAllowed)))
        {
            if (ignoreAdditionalKeys && additionalKeys.Contains((KeyCode)keyCode)) continue;
            if (Input.GetKey((KeyCode)keyCode))
            {
                keyCodes.Add((KeyCode)keyCode);
            };
        }
        return keyCodes;
    }

    /// <summary>
    /// Returns the group's own list, not a copy, so adding to it changes the shared table. An
    /// unknown group logs an error and gets a fresh empty list.
    /// </summary>
    public static List<KeyAction> GetKeyActionsFromActionGroup(ActionGroupID groupId)
    {
        foreach (var group in actionGroups)
        {
            if (group.groupId == groupId)
            {
                return group.keys;
            }
        }
        Debug.LogError(string.Format(">>>InputManager: Couldn't find group {0} defined", groupId));
        return new List<KeyAction>();
    }

    /// <summary>
    /// An action listed in no group gives ActionGroupID._MAX; for example, evtPlayerMoveClick is in
    /// no group. If an action were in more than one group, the first in table order would win.
    /// </summary>
    public static ActionGroupID GetKeyCodeActionGroupID(KeyAction keyAction)
    {
        ActionGroupID groupId = ActionGroupID._MAX;
        // iterate through each group and find if the keyAction is in it
        foreach (var group in actionGroups)
        {
            if (group.keys.Contains(keyAction))
            {
                groupId = group.groupId;
                break;
            }
        }
        return groupId;
    }

    /// <summary>
    /// Move click and attack-move click count directly; the select click counts only while the
    /// attack-move-to-left-click setting is on.
    /// </summary>
    public static bool IsAnyAttackKeyDown()
    {
        return InputManager.GetKeyDown(KeyAction.evtPlayerMoveClick)
            || InputManager.GetKeyDown(KeyAction.evtPlayerAttackMoveClick)
            || (InputManager.GetKeyDown(KeyAction.evtPlayerSelectClick) && InputManager.GetAttackMoveToLeftClick());
    }
    #endregion

    #region InputSettings

    /// <summary>
    /// The Set methods in this region only change the static fields, and nothing reaches PlayerDB
    /// until SaveSettings runs.
    /// </summary>
    public static int GetMouseSensitivity()
    {
        return _mouseSensitivity;
    }

    public static void SetMouseSensitivity(int value)
    {
        _mouseSensitivity = value;
    }

    public static int GetCursorSize()
    {
        return _cursorSize;
    }

    private static void SetMovementRestrictionRange(int value)
    {
        _movementRestrictionData.movementRestrictionRangeInLolUnits = value;
    }

    public static int GetMovementRestrictionRange()
    {
        return _movementRestrictionData.movementRestrictionRangeInLolUnits;
    }

    private static void SetMovementRestrictionStatus(bool status)
    {
        _movementRestrictionData.isMovementRestrictionEnabled = status;
    }

    public static bool GetMovementRestrictionIsEnabled()
    {
        return _movementRestrictionData.isMovementRestrictionEnabled;
    }

    public static void SetMouseButtonDragScroll(bool value)
    {
        _mouseButtonDragScroll = value;
    }

    public static bool IsMouseButtonDragScrollEnabled()
    {
        return _mouseButtonDragScroll;
    }

    public static void UpdateMovementRestrictionValuesAndSaveSettings(MovementRestrictionHandler movementRestrictionHandler)
    {
        // The range is cast to int, which drops the fraction: 712.9 units are stored as 712.
        SetMovementRestrictionRange((int)movementRestrictionHandler.GetRangeInLeagueUnits());
        SetMovementRestrictionRangeRecommended(movementRestrictionHandler.IsRecommendedValue());
        // The status comes from the handler's enabled property, and the settings are saved right
        // after.
        SetMovementRestrictionStatus(movementRestrictionHandler.enabled);
        SaveSettings();
    }

    private static void SetMovementRestrictionRangeRecommended(bool value)
    {
        _movementRestrictionData.isMovementRestrictionRecommendedValue = value;
    }

    public static bool GetIsMovementRestrictionRangeRecommended()
    {
        return _movementRestrictionData.isMovementRestrictionRecommendedValue;
    }

    public static void SetCursorSize(int value)
    {
        _cursorSize = value;
    }

    public static bool GetAttackMoveOnCursor()
    {
        return _attackMoveOnCursor;
    }

    public static void SetAttackMoveOnCursor(bool attackMoveOnCursor)
    {
        _attackMoveOnCursor = attackMoveOnCursor;
    }

    public static bool GetAttackMoveToLeftClick()
    {
        return _attackMoveToLeftClick;
    }

    public static void SetAttackMoveToLeftClick(bool attackMoveToLeftClick)
    {
        _attackMoveToLeftClick = attackMoveToLeftClick;
    }

    public static bool GetAutomaticAttack()
    {
        return _automaticAttackOnIdle;
    }

    public static void SetAutomaticAttack(bool automaticAttack)
    {
        _automaticAttackOnIdle = automaticAttack;
    }
    #endregion

    #region SmartCast
    /// <summary>
    /// Reads and writes smartCast in place on the live entry. SetSmartCast does not save, so the
    /// change persists only after SaveSettings.
    /// </summary>
    public static bool GetSmartCast(KeyAction keyAction)
    {
        return _keyMapping[(int)keyAction].smartCast;
    }

    public static void SetSmartCast(KeyAction keyAction, bool value)
    {
        _keyMapping[(int)keyAction].smartCast = value;
    }
    #endregion

    #region Create/Load/Save
    /// <summary>
    /// Must run before any lookup, since _keyMapping starts null. Copies the stored input settings
    /// into the static fields, then takes the active layout's array by reference; defaults are
    /// created and stored first when that array is null or empty.
    /// </summary>
    public static void LoadKeyMap()
    {
        //Load input settings
        _mouseSensitivity = PlayerDB.userData.settings.mouseSensitivity;
        _cursorSize = PlayerDB.userData.settings.cursorSize;
        _attackMoveOnCursor = PlayerDB.userData.settings.attackMoveOnCursor;
        _attackMoveToLeftClick = PlayerDB.userData.settings.attackMoveLeftClick;
        _automaticAttackOnIdle = PlayerDB.userData.settings.automaticAttack;
        _movementRestrictionData = PlayerDB.userData.settings.movementRestrictionData;
        _mouseButtonDragScroll = PlayerDB.userData.settings.mouseButtonDragScroll;

        if (PlayerDB.userData.settings.UseWASDMovement)
        {
            if (PlayerDB.userData.settings.keyMappingWASD == null || PlayerDB.userData.settings.keyMappingWASD.Length == 0)
            {
                PlayerDB.userData.settings.keyMappingWASD = CreateDefaultKeyMap(true);
            }
            _keyMapping = PlayerDB.userData.settings.keyMappingWASD;
        }
        else
        {
            if (PlayerDB.userData.settings.keyMapping == null || PlayerDB.userData.settings.keyMapping.Length == 0)
            {
                PlayerDB.userData.settings.keyMapping = CreateDefaultKeyMap(false);
            }
            _keyMapping = PlayerDB.userData.settings.keyMapping;
        }

        // A size that differs from the KeyAction count means the enum changed since the map was
        // saved. UpdateKeyMapVersion then grows or rebuilds the map and saves it.
        if (_keyMapping.Length != Enum.GetNames(typeof(KeyAction)).Length)
        {
            UpdateKeyMapVersion();
        }

        // ignoreAdditionalKeys is always taken from the defaults of the active layout, never from
        // saved data.
        for (int i = 0; i < _keyMapping.Length; i++)
        {
            // Entry i is treated as action i, which holds once the map is sized and ordered by
            // action. In WASD mode, an action found in the WASD table takes its flag from there,
            // other actions fall back to the classic table, and an action in neither table gets
            // false.
            KeyAction keyAction = (KeyAction)i;
            bool ignoreAdditionalKeys = false;
            if (PlayerDB.userData.settings.UseWASDMovement && defaultWASDKeyCastMap.ContainsKey(keyAction))
            {
                ignoreAdditionalKeys = defaultWASDKeyCastMap[keyAction].ignoreAdditionalKeys;
            }
            else if (defaultKeyCastMap.ContainsKey(keyAction))
            {
                ignoreAdditionalKeys = defaultKeyCastMap[keyAction].ignoreAdditionalKeys;
            }
            _keyMapping[i].ignoreAdditionalKeys = ignoreAdditionalKeys;
        }
        
        // Fires after ignoreAdditionalKeys is set, so handlers see the final state.
        OnKeyMapLoaded?.Invoke();
    }

    /// <summary>
    /// Replaces the live map with fresh defaults for the active layout and stores the same array in
    /// settings, but does not save. LoadDefaultKeyMap and UpdateKeyMapVersion save afterwards.
    /// </summary>
    public static void ResetKeyMap()
    {
        _keyMapping = CreateDefaultKeyMap(PlayerDB.userData.settings.UseWASDMovement);
        if (PlayerDB.userData.settings.UseWASDMovement)
        {
            PlayerDB.userData.settings.keyMappingWASD = _keyMapping;
        }
        else
        {
            PlayerDB.userData.settings.keyMapping = _keyMapping;
        }
        OnKeyMapLoaded?.Invoke();
    }

    /// <summary>
    /// Builds one entry per KeyAction value, at the index equal to that value. Each action takes
    /// the layout table's entry, then the classic table's, and otherwise an entry with both binds
    /// set to KeyCode.None.
    /// </summary>
    public static KeyCast[] CreateDefaultKeyMap(bool wasdMode)
    {
        int keyActionCount = Enum.GetNames(typeof(KeyAction)).Length;
        KeyCast[] defaultKeyMap = new KeyCast[keyActionCount];

        // The WASD table lists only the actions it changes and is layered on the classic one. In
        // WASD mode evtCastSpell1 gets R and Mouse0, while evtUseItem1, absent from the WASD
        // table, still gets Alpha1.
        var specificKeyMap = wasdMode ? defaultWASDKeyCastMap : defaultKeyCastMap;
        var commonSpecificKeyMap = defaultKeyCastMap;

        for (int i = 0; i < keyActionCount; i++)
        {
            var keyAction = (KeyAction)i;
            if (specificKeyMap.ContainsKey(keyAction))
            {
                defaultKeyMap[i] = specificKeyMap[keyAction];
            }
            else if (commonSpecificKeyMap.ContainsKey(keyAction))
            {
                defaultKeyMap[i] = commonSpecificKeyMap[keyAction];
            }
            else
            {
                defaultKeyMap[i] = new KeyCast(keyAction, new KeyBind(KeyCode.None), new KeyBind(KeyCode.None));
            }
        }
        return defaultKeyMap;
    }

    /// <summary>
    /// Growing keeps the old entries under their own action and fills the new slots with defaults.
    /// Shrinking cannot be mapped by index, so it resets to defaults.
    /// </summary>
    private static void UpdateKeyMapVersion()
    {
        Debug.Log("Saved Key Map Version doesn't match. Updating to new version.");

        // Example: a saved map of 40 entries against an enum of 42 takes the growing path, where
        // the 40 entries keep their bindings and the 2 new actions get defaults.
        int newKeysAmount = Enum.GetNames(typeof(KeyAction)).Length;
        int oldKeysAmount = _keyMapping.Length;
        if (newKeysAmount > oldKeysAmount)
        {
            try
            {
                KeyCast[] oldMapping = _keyMapping;
                _keyMapping = new KeyCast[newKeysAmount];
                for (int i = 0; i < oldKeysAmount; i++)
                {
                    // Each old entry moves to the index of its own action rather than its old
                    // position. An old action whose value is not below the new count throws
                    // IndexOutOfRangeException, which the catch turns into a full reset.
                    _keyMapping[(int)oldMapping[i].keyAction] = oldMapping[i];
                }
                for (int i = 0; i < newKeysAmount; i++)
                {
                    // A slot counts as new when both main keys are None and its stored action
                    // differs from its index. Copied entries sit at their own action's index, so
                    // they fail the last test and keep the player's bindings. New slots take
                    // defaults in the same order CreateDefaultKeyMap uses.
                    KeyAction keyAction = (KeyAction)i;
                    //Fill the Key Binds of the new key actions
                    if (_keyMapping[i].firstKeyBind.mainKey == KeyCode.None
                         && _keyMapping[i].secondKeyBind.mainKey == KeyCode.None
                         && (int)_keyMapping[i].keyAction != i
                        )
                    {
                        Debug.Log(string.Format(">>>Action {0} key not found in old version mapping. Setting to default key", keyAction));
                        var specificKeyMap = PlayerDB.userData.settings.UseWASDMovement ? defaultWASDKeyCastMap : defaultKeyCastMap;
                        if (specificKeyMap.ContainsKey(keyAction))
                        {
                            SetKeyCast(keyAction, specificKeyMap[keyAction]);
                        }
                        else if (defaultKeyCastMap.ContainsKey(keyAction))
                        {
                                SetKeyCast(keyAction, defaultKeyCastMap[keyAction]);
                        }
                        else
                        {
                            SetKeyCast(keyAction, new KeyCast(keyAction, new KeyBind(KeyCode.None), new KeyBind(KeyCode.None)));
                        }
                    }
                }
            }
            catch
            {
                // Any exception during the merge discards the old bindings and falls back to the
                // layout defaults.
                ResetKeyMap();
            }
        }
        else
        {
            //If new key map has remove keys, we dont save old key bindings
            ResetKeyMap();
        }

        // Runs on every path, so the stored map gets the current size and the next load sees
        // matching lengths.
        SaveSettings();
    }

    /// <summary>
    /// Order matters: ResetKeyMap puts defaults into settings, LoadKeyMap re-reads the other
    /// settings and applies ignoreAdditionalKeys to the new map, and SaveSettings persists the
    /// result. OnKeyMapLoaded fires from both of the first two calls.
    /// </summary>
    public static void LoadDefaultKeyMap()
    {
        ResetKeyMap();
        LoadKeyMap();
        SaveSettings();
    }

    /// <summary>
    /// A map of a different size is rejected with a logged error and nothing changes. Otherwise the
    /// caller's array becomes the live map by reference and is saved into the active layout.
    /// </summary>
    public static void SaveKeyMap(KeyCast[] newKeyMap)
    {
        if (newKeyMap.Length != _keyMapping.Length)
        {
            Debug.LogError(string.Format("Keymap sizes dont match: Original Size: {0}. New Size: {1}", _keyMapping.Length, newKeyMap.Length));
            return;
        }
        _keyMapping = newKeyMap;
        SaveSettings();
    }

    /// <summary>
    /// Requires CursorController.instance, which saves its own settings first. The attack flags,
    /// live map, movement restriction data and drag-scroll flag are then copied into
    /// PlayerDB.userData.settings and persisted.
    /// </summary>
    public static void SaveSettings()
    {
        CursorController.instance.SaveSettings();

        //Save input settings
        PlayerDB.userData.settings.attackMoveOnCursor = _attackMoveOnCursor;
        PlayerDB.userData.settings.attackMoveLeftClick = _attackMoveToLeftClick;
        PlayerDB.userData.settings.automaticAttack = _automaticAttackOnIdle;
        // The live map goes only into the slot of the active layout; the other layout's stored map
        // is left as it was.
        if (PlayerDB.userData.settings.UseWASDMovement)
        {
            PlayerDB.userData.settings.keyMappingWASD = _keyMapping;
        }
        else
        {
            PlayerDB.userData.settings.keyMapping = _keyMapping;
        }
        PlayerDB.userData.settings.movementRestrictionData = _movementRestrictionData;
        PlayerDB.userData.settings.mouseButtonDragScroll = _mouseButtonDragScroll;

        PlayerDB.SaveUserSettings();
    }
    #endregion

    #region Tooltip Functions
    /// <summary>
    /// Same lookup as the one-parameter GetKeyCastByAction. A call with one argument binds to that
    /// overload, since C# prefers the candidate that needs no default arguments.
    /// </summary>
    public static KeyCast GetKeyCastByAction(KeyAction keyAction, bool placeHolder = false)
    {
        return _keyMapping[(int)keyAction];
    }

    /// <summary>
    /// Index 0 sets the first bind, and any other index sets the second. Edits the live array in
    /// place, saves when autoSave is true, and raises OnKeyMapLoaded in either case.
    /// </summary>
    public static void SetKeyBind(KeyAction keyAction, KeyBind keyBind, int index, bool autoSave = true)
    {
        KeyCast[] mapping = _keyMapping;
        if (index == 0)
        {
            mapping[(int)keyAction].firstKeyBind = keyBind;
        }
        else
        {
            mapping[(int)keyAction].secondKeyBind = keyBind;
        }

        if (autoSave)
        {
            SaveSettings();
        }
        OnKeyMapLoaded?.Invoke();
    }

    /// <summary>
    /// Sets the chosen slot to KeyBind.UnboundKey through SetKeyBind, so the same save and event
    /// rules apply.
    /// </summary>
    public static void UnbindKey(KeyAction keyAction, int index, bool autoSave = true)
    {
        SetKeyBind(keyAction, KeyBind.UnboundKey, index, autoSave);
    }
    #endregion

    #region Variables
    /// <summary>
    /// Indexed by KeyAction value and null until LoadKeyMap. After LoadKeyMap it is the same array
    /// as the active layout's map in PlayerDB settings.
    /// </summary>
    private static KeyCast[] _keyMapping = null;
    /// <summary>
    /// The six left and right modifier codes that GetKeysDown and GetKeys skip when
    /// ignoreAdditionalKeys is true.
    /// </summary>
    private static readonly KeyCode[] additionalKeys = { KeyCode.LeftAlt, KeyCode.RightAlt,
                                                         KeyCode.LeftControl, KeyCode.RightControl,
                                                         KeyCode.LeftShift, KeyCode.RightShift };

    /// <summary>
    /// Per-frame modifier state set by Update: index 0 is Alt, 1 is Ctrl, 2 is Shift.
    /// </summary>
    public static bool[] additionalKeysPressed = { false, false, false };
    public static bool DEFAULT_ATTACK_MOVE_ON_CURSOR = true;
    public static bool DEFAULT_ATTACK_MOVE_TO_LEFT_CLICK = false;
    public static bool DEFAULT_AUTO_ATTACK = false;
    public static bool DEFAULT_MOUSE_BUTTON_DRAG_SCROLL = false;

    private static int _mouseSensitivity;
    private static MovementRestrictionData _movementRestrictionData;
    private static int _cursorSize;
    private static bool _attackMoveOnCursor;
    private static bool _attackMoveToLeftClick;
    private static bool _automaticAttackOnIdle;
    private static bool _mouseButtonDragScroll;
    #endregion

    #region Action Group Variables
    /// <summary>
    /// Groups actions for GetKeyActionsFromActionGroup and GetKeyCodeActionGroupID. As listed, no
    /// action appears in two groups, and some actions, such as evtPlayerMoveClick, appear in none.
    /// </summary>
    private static readonly List<ActionGroup> actionGroups = new List<ActionGroup>()
        {
            new ActionGroup(ActionGroupID.Menus,
                            new List<KeyAction>()
                            {
                               (KeyAction.evtEnterChatOptions)
                            }
                            ),
            new ActionGroup(ActionGroupID.Spells,
                            new List<KeyAction>()
                            {
                                (KeyAction.evtCastSpell1),
                                (KeyAction.evtCastSpell2),
                                (KeyAction.evtCastSpell3),
                                (KeyAction.evtCastSpell4)
                            }
                            ),
            new ActionGroup(ActionGroupID.Abilities,
                            new List<KeyAction>()
                            {
                                (KeyAction.evtCastAvatarSpell1),
                                (KeyAction.evtCastAvatarSpell2)
                            }
                            ),
            new ActionGroup(ActionGroupID.Items,
                            new List<KeyAction>()
                            {
                                (KeyAction.evtUseItem1),
                                (KeyAction.evtUseItem2),
                                (KeyAction.evtUseItem3),
                                (KeyAction.evtUseItem4),
                                (KeyAction.evtUseItem5),
                                (KeyAction.evtUseItem6),
                                (KeyAction.evtUseVisionItem)
                            }
                            ),
            new ActionGroup(ActionGroupID.Camera,
                            new List<KeyAction>()
                            {
                                (KeyAction.evtCameraSnap),
                                (KeyAction.evtCameraZoomIn),
                                (KeyAction.evtCameraZoomOut),
                                (KeyAction.evtCameraLockToggle),
                                (KeyAction.evtScrollRight),
                                (KeyAction.evtScrollLeft),
                                (KeyAction.evtScrollUp),
                                (KeyAction.evtScrollDown),
                                (KeyAction.evtCameraPanRightKeyHold),
                                (KeyAction.evtCameraPanLeftKeyHold),
                                (KeyAction.evtCameraPanUpKeyHold),
                                (KeyAction.evtCameraPanDownKeyHold),
                                (KeyAction.evtDragScrollLock),
                                (KeyAction.evtCameraZoomInMouseScroll),
                                (KeyAction.evtCameraZoomOutMouseScroll),
                                (KeyAction.evtCameraCycleAllies),
                                (KeyAction.evtCameraCycleEnemies),
                                (KeyAction.evtCameraSkillshotToggle)
                            }
                            ),
            new ActionGroup(ActionGroupID.Mouse,
                            new List<KeyAction>()
                            {
                                (KeyAction.evtPushAttackKey),
                                (KeyAction.evtPushAttackKeyHold),
                                (KeyAction.evtPlayerSelectClick),
                                (KeyAction.evtPlayerAttackMoveClick)
                            }
                            ),
            new ActionGroup(ActionGroupID.Others,
                            new List<KeyAction>()
                            {
                                (KeyAction.evtToggleFPSAndLatency),
                                (KeyAction.evtToggleMouseClip),
                                (KeyAction.evtTakeScreenshot),
                                (KeyAction.evtTogglePlayerStats)
                            }
                            )
        };
    #endregion

    #region Default Actions
    /// <summary>
    /// Classic defaults, also the fallback for WASD mode. An action absent from both tables gets an
    /// entry with both binds set to KeyCode.None from CreateDefaultKeyMap.
    /// </summary>
    private static readonly Dictionary<KeyAction, KeyCast> defaultKeyCastMap = new Dictionary<KeyAction, KeyCast>
    {
        { KeyAction.evtCastSpell1, new KeyCast(KeyAction.evtCastSpell1, new KeyBind(KeyCode.Q), new KeyBind(KeyCode.Mouse0)) },
        { KeyAction.evtCastSpell2, new KeyCast(KeyAction.evtCastSpell2, new KeyBind(KeyCode.W)) },
        { KeyAction.evtCastSpell3, new KeyCast(KeyAction.evtCastSpell3, new KeyBind(KeyCode.E), new KeyBind(KeyCode.Mouse1)) },
        { KeyAction.evtCastSpell4, new KeyCast(KeyAction.evtCastSpell4, new KeyBind(KeyCode.R)) },
        { KeyAction.evtCastAvatarSpell1, new KeyCast(KeyAction.evtCastAvatarSpell1, new KeyBind(KeyCode.D)) },
        { KeyAction.evtCastAvatarSpell2, new KeyCast(KeyAction.evtCastAvatarSpell2, new KeyBind(KeyCode.F)) },
        { KeyAction.evtUseItem1, new KeyCast(KeyAction.evtUseItem1, new KeyBind(KeyCode.Alpha1)) },
        { KeyAction.evtUseItem2, new KeyCast(KeyAction.evtUseItem2, new KeyBind(KeyCode.Alpha2)) },
        { KeyAction.evtUseItem3, new KeyCast(KeyAction.evtUseItem3, new KeyBind(KeyCode.Alpha3)) },
        { KeyAction.evtUseItem4, new KeyCast(KeyAction.evtUseItem4, new KeyBind(KeyCode.Alpha4)) },
        { KeyAction.evtUseItem5, new KeyCast(KeyAction.evtUseItem5, new KeyBind(KeyCode.Alpha5)) },
        { KeyAction.evtUseItem6, new KeyCast(KeyAction.evtUseItem6, new KeyBind(KeyCode.Alpha6)) },
        { KeyAction.evtUseVisionItem, new KeyCast(KeyAction.evtUseVisionItem) },
        { KeyAction.evtCameraSnap, new KeyCast(KeyAction.evtCameraSnap, new KeyBind(KeyCode.Space)) },
        { KeyAction.evtCameraZoomIn, new KeyCast(KeyAction.evtCameraZoomIn, new KeyBind(KeyCode.Less)) },
        { KeyAction.evtCameraZoomOut, new KeyCast(KeyAction.evtCameraZoomOut, new KeyBind(KeyCode.Greater)) },
        { KeyAction.evtCameraLockToggle, new KeyCast(KeyAction.evtCameraLockToggle, new KeyBind(KeyCode.Y)) },
        { KeyAction.evtScrollRight, new KeyCast(KeyAction.evtScrollRight, new KeyBind(KeyCode.RightArrow)) },
        { KeyAction.evtScrollLeft, new KeyCast(KeyAction.evtScrollLeft, new KeyBind(KeyCode.LeftArrow)) },
        { KeyAction.evtScrollUp, new KeyCast(KeyAction.evtScrollUp, new KeyBind(KeyCode.UpArrow)) },
        { KeyAction.evtScrollDown, new KeyCast(KeyAction.evtScrollDown, new KeyBind(KeyCode.DownArrow)) },
        { KeyAction.evtCameraPanRightKeyHold, new KeyCast(KeyAction.evtCameraPanRightKeyHold, new KeyBind(KeyCode.None)) },
        { KeyAction.evtCameraPanLeftKeyHold, new KeyCast(KeyAction.evtCameraPanLeftKeyHold, new KeyBind(KeyCode.None)) },
        { KeyAction.evtCameraPanUpKeyHold, new KeyCast(KeyAction.evtCameraPanUpKeyHold, new KeyBind(KeyCode.None)) },
        { KeyAction.evtCameraPanDownKeyHold, new KeyCast(KeyAction.evtCameraPanDownKeyHold, new KeyBind(KeyCode.None)) },
        { KeyAction.evtDragScrollLock, new KeyCast(KeyAction.evtDragScrollLock, new KeyBind(KeyCode.Home)) },
        { KeyAction.evtCameraZoomInMouseScroll, new KeyCast(KeyAction.evtCameraZoomInMouseScroll) },
        { KeyAction.evtCameraZoomOutMouseScroll, new KeyCast(KeyAction.evtCameraZoomOutMouseScroll) },
        { KeyAction.evtPlayerMoveClick, new KeyCast(KeyAction.evtPlayerMoveClick, new KeyBind(KeyCode.Mouse1)) },
        { KeyAction.evtPushAttackKey, new KeyCast(KeyAction.evtPushAttackKey, new KeyBind(KeyCode.S)) },
        { KeyAction.evtPushAttackKeyHold, new KeyCast(KeyAction.evtPushAttackKeyHold, new KeyBind(KeyCode.LeftShift)) },
        { KeyAction.evtPlayerAttackMoveClick, new KeyCast(KeyAction.evtPlayerAttackMoveClick, new KeyBind(KeyCode.A)) },
        { KeyAction.evtPlayerSelectClick, new KeyCast(KeyAction.evtPlayerSelectClick, new KeyBind(KeyCode.Mouse0))},
        { KeyAction.evtTogglePlayerStats, new KeyCast(KeyAction.evtTogglePlayerStats, new KeyBind(KeyCode.K)) },
        { KeyAction.evtToggleFPSAndLatency, new KeyCast(KeyAction.evtToggleFPSAndLatency, new KeyBind(KeyCode.F)) },
        { KeyAction.evtTakeScreenshot, new KeyCast(KeyAction.evtTakeScreenshot, new KeyBind(KeyCode.F10)) },
        { KeyAction.evtToggleMouseClip, new KeyCast(KeyAction.evtToggleMouseClip, new KeyBind(KeyCode.F11)) },
        { KeyAction.evtEnterChatOptions, new KeyCast(KeyAction.evtEnterChatOptions, new KeyBind(KeyCode.Return)) },
    };

    /// <summary>
    /// Overrides applied on top of the classic table in WASD mode; an action not listed here keeps
    /// its classic default. The four camera pan entries are the only ones in either table that set
    /// ignoreAdditionalKeys, and LoadKeyMap copies that flag onto the live map on every load.
    /// </summary>
    private static readonly Dictionary<KeyAction, KeyCast> defaultWASDKeyCastMap = new Dictionary<KeyAction, KeyCast>
    {
        { KeyAction.evtCastSpell1, new KeyCast(KeyAction.evtCastSpell1, new KeyBind(KeyCode.R), new KeyBind(KeyCode.Mouse0)) },
        { KeyAction.evtCastSpell2, new KeyCast(KeyAction.evtCastSpell2, new KeyBind(KeyCode.T)) },
        { KeyAction.evtCastSpell3, new KeyCast(KeyAction.evtCastSpell3, new KeyBind(KeyCode.G), new KeyBind(KeyCode.Mouse1)) },
        { KeyAction.evtCastSpell4, new KeyCast(KeyAction.evtCastSpell4, new KeyBind(KeyCode.F)) },
        { KeyAction.evtCastAvatarSpell1, new KeyCast(KeyAction.evtCastAvatarSpell1, new KeyBind(KeyCode.C)) },
        { KeyAction.evtCastAvatarSpell2, new KeyCast(KeyAction.evtCastAvatarSpell2, new KeyBind(KeyCode.V)) },
        { KeyAction.evtCameraPanRightKeyHold, new KeyCast(KeyAction.evtCameraPanRightKeyHold, new KeyBind(KeyCode.D), ignoreAdditionalKeys: true) },
        { KeyAction.evtCameraPanLeftKeyHold, new KeyCast(KeyAction.evtCameraPanLeftKeyHold, new KeyBind(KeyCode.A), ignoreAdditionalKeys: true) },
        { KeyAction.evtCameraPanUpKeyHold, new KeyCast(KeyAction.evtCameraPanUpKeyHold, new KeyBind(KeyCode.W), ignoreAdditionalKeys: true) },
        { KeyAction.evtCameraPanDownKeyHold, new KeyCast(KeyAction.evtCameraPanDownKeyHold, new KeyBind(KeyCode.S), ignoreAdditionalKeys: true) },
        { KeyAction.evtPushAttackKey, new KeyCast(KeyAction.evtPushAttackKey, new KeyBind(KeyCode.Y)) },
        { KeyAction.evtPlayerAttackMoveClick, new KeyCast(KeyAction.evtPlayerAttackMoveClick, new KeyBind(KeyCode.Y)) },
        { KeyAction.evtCameraZoomIn, new KeyCast(KeyAction.evtCameraZoomIn, new KeyBind(KeyCode.E)) },
        { KeyAction.evtCameraZoomOut, new KeyCast(KeyAction.evtCameraZoomOut, new KeyBind(KeyCode.Q)) },
        { KeyAction.evtCameraZoomInMouseScroll, new KeyCast(KeyAction.evtCameraZoomInMouseScroll) },
        { KeyAction.evtCameraZoomOutMouseScroll, new KeyCast(KeyAction.evtCameraZoomOutMouseScroll) },
    };
    #endregion

    #region SpecificInputActions
    /// <summary>
    /// Maps the six spell slots to their cast actions for GetSpellSlotKeyAction.
    /// </summary>
    private static readonly Dictionary<SpellSlotID, KeyAction> _spellSlotsKeyActions = new Dictionary<SpellSlotID, KeyAction>()
    {
        { SpellSlotID.Spell1, KeyAction.evtCastSpell1 },
        { SpellSlotID.Spell2, KeyAction.evtCastSpell2 },
        { SpellSlotID.Spell3, KeyAction.evtCastSpell3 },
        { SpellSlotID.Spell4, KeyAction.evtCastSpell4 },
        { SpellSlotID.SpellSlotD, KeyAction.evtCastAvatarSpell1 },
        { SpellSlotID.SpellSlotF, KeyAction.evtCastAvatarSpell2 }
    };
    #endregion
}
