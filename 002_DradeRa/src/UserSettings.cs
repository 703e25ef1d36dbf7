/*
 * Holds the player's control, camera, cursor and HUD settings and converts them to and from
 * string-keyed dictionaries read with FSConverter, with MovementRestrictionData as a nested part.
 * Key maps, key-coordination keys and spell slots are handed to InputManager,
 * KeyCoordinationKeySpawns and SpellSlotsHandler. Both types are structs, so a copy gets its own
 * scalar values but shares the arrays and the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public struct UserSettings
{
    public KeyCast[] keyMapping;

    public KeyCoordinationKeySpawn[] keyCoordinationKeys;
    public int cameraSensitivity;
    public int cameraSensitivityKeyboard;
    public int hudScale;
    public int mouseSensitivity;
    public int cursorSize;
    public string cursorColorKey;
    public bool attackMoveOnCursor;
    public bool attackMoveLeftClick;
    public bool automaticAttack;
    public int flashSlot;
    public bool isCameraLocked;
    public bool isWasdCameraDynamic;

    public Dictionary<SpellType, SpellSlotID> SpellSlots;

    public MovementRestrictionData movementRestrictionData;

    public bool mouseButtonDragScroll;

    public bool UseWASDMovement;
    public KeyCast[] keyMappingWASD;

    public FlashHandlingType flashHandlingWhenWASD;

    public bool UseRotatedWASD;
    
    public bool isAutoAttackStatisticsVisible;

    /// <summary>
    /// Has an effect beyond this struct: InputManager's key map is reset globally before it is
    /// copied into keyMapping.
    /// </summary>
    public void SetDefaultValues()
    {
        InputManager.ResetKeyMap();
        keyMapping = InputManager.GetCurrentKeyMap();
        UseWASDMovement = false;
        keyCoordinationKeys = KeyCoordinationKeySpawns.GetDefaultWu0Flags();
        SpellSlots = new Dictionary<SpellType, SpellSlotID>();
        cameraSensitivity = 50;
        cameraSensitivityKeyboard = 50;
        hudScale = 50;
        mouseSensitivity = 10;
        cursorSize = 50;
        cursorColorKey = "Black";
        attackMoveOnCursor = true;
        attackMoveLeftClick = false;
        automaticAttack = false;
        flashSlot = 1;
        isCameraLocked = false;
        isWasdCameraDynamic = true;
        mouseButtonDragScroll = InputManager.DEFAULT_MOUSE_BUTTON_DRAG_SCROLL;
        // movementRestrictionData is a field, so this call updates it in place; through a property
        // the call would change only a copy.
        movementRestrictionData.SetDefaultValues();
        flashHandlingWhenWASD = FlashHandlingType.Cursor;
        UseRotatedWASD = false;
        isAutoAttackStatisticsVisible = true;
    }

    /// <summary>
    /// Everything goes into one nested "Settings" dictionary, and Add throws if fs already has that
    /// key or if a key is written twice inside it. Key-coordination keys and spell slots are
    /// written by KeyCoordinationKeySpawns and SpellSlotsHandler from what they hold; the
    /// keyCoordinationKeys and SpellSlots fields aren't passed to them.
    /// </summary>
    public void Serialize(Dictionary<string, object> fs)
    {
        var settingsData = new Dictionary<string, object>();

        InputManager.SerializeKeyMap(keyMapping, settingsData, "Inputs");
        InputManager.SerializeKeyMap(keyMappingWASD, settingsData, "InputsWASD");

        KeyCoordinationKeySpawns.Serialize(settingsData);
        SpellSlotsHandler.Serialize(settingsData);

        settingsData.Add("cameraSensitivity", cameraSensitivity);
        settingsData.Add("cameraSensitivityKeyboard", cameraSensitivityKeyboard);
        settingsData.Add("hudScale", hudScale);
        settingsData.Add("mouseSensitivity", mouseSensitivity);
        settingsData.Add("cursorSize", cursorSize);
        settingsData.Add("cursorColorKey", cursorColorKey);
        settingsData.Add("attackMoveOnCursor", attackMoveOnCursor);
        settingsData.Add("attackMoveLeftClick", attackMoveLeftClick);
        settingsData.Add("automaticAttack", automaticAttack);
        settingsData.Add("flashSlot", flashSlot);
        settingsData.Add("isCameraLocked", isCameraLocked);
        settingsData.Add("isWasdCameraDynamic", isWasdCameraDynamic);
        settingsData.Add("mouseButtonDragScroll", mouseButtonDragScroll);
        settingsData.Add("UseWASDMovement", UseWASDMovement);
        // The enum is stored as its int value, so reordering FlashHandlingType members would
        // change how saved data reads back.
        settingsData.Add("flashHandlingWhenWASD", (int)flashHandlingWhenWASD);
        settingsData.Add("UseRotatedWASD", UseRotatedWASD);
        settingsData.Add("isAutoAttackStatisticsVisible", isAutoAttackStatisticsVisible);

        movementRestrictionData.Serialize(settingsData);

        fs.Add("Settings", settingsData);
    }

    /// <summary>
    /// Without a "Settings" entry every field takes SetDefaultValues; otherwise each value is read
    /// with its own fallback, and those fallbacks mostly repeat the defaults above, so a change to
    /// one belongs in the other as well.
    /// </summary>
    public void Deserialize(Dictionary<string, object> fs)
    {
        if (!fs.ContainsKey("Settings"))
        {
            SetDefaultValues();
        }
        else
        {
            var settingsData = FSConverter.ToDictionary("Settings", fs, true);

            keyMapping = InputManager.DeserializeKeyMap(settingsData, "Inputs");
            keyMappingWASD = InputManager.DeserializeKeyMap(settingsData, "InputsWASD");
            
            KeyCoordinationKeySpawns.Deserialize(settingsData);
            SpellSlotsHandler.Deserialize(settingsData);

            cameraSensitivity = FSConverter.ToInt("cameraSensitivity", settingsData, 50, true);
            cameraSensitivityKeyboard = FSConverter.ToInt("cameraSensitivityKeyboard", settingsData, 50, true);
            hudScale = FSConverter.ToInt("hudScale", settingsData, 50, true);
            mouseSensitivity = FSConverter.ToInt("mouseSensitivity", settingsData, 10, true);
            cursorSize = FSConverter.ToInt("cursorSize", settingsData, 50, true);
            cursorColorKey = FSConverter.ToString("cursorColorKey", settingsData, "Black", true);
            attackMoveOnCursor = FSConverter.ToBool("attackMoveOnCursor", settingsData, true, true);
            attackMoveLeftClick = FSConverter.ToBool("attackMoveLeftClick", settingsData, false, true);
            automaticAttack = FSConverter.ToBool("automaticAttack", settingsData, false, true);
            flashSlot = FSConverter.ToInt("flashSlot", settingsData, 1, true);
            isCameraLocked = FSConverter.ToBool("isCameraLocked", settingsData, false, true);
            isWasdCameraDynamic = FSConverter.ToBool("isWasdCameraDynamic", settingsData, true, true);

            movementRestrictionData.Deserialize(settingsData);

            mouseButtonDragScroll = FSConverter.ToBool("mouseButtonDragScroll", settingsData, false, true);
            UseWASDMovement = FSConverter.ToBool("UseWASDMovement", settingsData, false, false);
            // A missing value falls back to 0, the enum value whose underlying number is zero.
            flashHandlingWhenWASD = (FlashHandlingType)FSConverter.ToInt("flashHandlingWhenWASD", settingsData, 0, true);
            UseRotatedWASD = FSConverter.ToBool("UseRotatedWASD", settingsData, false, true);
            isAutoAttackStatisticsVisible = FSConverter.ToBool("isAutoAttackStatisticsVisible", settingsData, true, true);
        }
    }
}

/// <summary>
/// Stored as its own nested "movementRestrictionData" dictionary inside the settings; the range key
/// is "movementRestrictionRange", not the field name, so renaming the field keeps saved data
/// readable only while the key stays the same.
/// </summary>
public struct MovementRestrictionData : IFSSerializable
{
    public int movementRestrictionRangeInLolUnits;
    public bool isMovementRestrictionRecommendedValue;
    public bool isMovementRestrictionEnabled;
    
    public void SetDefaultValues()
    {
        // 600 matches the fallback used in Deserialize; the two values are kept equal.
        movementRestrictionRangeInLolUnits = 600;
        isMovementRestrictionRecommendedValue = true;
        isMovementRestrictionEnabled = false;
    }
    
    public void Serialize(Dictionary<string, object> fs)
    {
        var movementData = new Dictionary<string, object>();
        movementData.Add("movementRestrictionRange", movementRestrictionRangeInLolUnits);
        movementData.Add("isMovementRestrictionRecommendedValue", isMovementRestrictionRecommendedValue);
        movementData.Add("isMovementRestrictionEnabled", isMovementRestrictionEnabled);
        
        fs.Add("movementRestrictionData", movementData);
    }

    public void Deserialize(Dictionary<string, object> fs)
    {
        var movementData = FSConverter.ToDictionary("movementRestrictionData", fs, true);
        
        movementRestrictionRangeInLolUnits = FSConverter.ToInt("movementRestrictionRange", movementData, 600, true);
        isMovementRestrictionRecommendedValue = FSConverter.ToBool("isMovementRestrictionRecommendedValue", movementData, true, true);
        isMovementRestrictionEnabled = FSConverter.ToBool("isMovementRestrictionEnabled", movementData, false, true);
    }
}
