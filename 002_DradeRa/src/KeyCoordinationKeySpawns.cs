using System;
using System.Collections.Generic;

/// <summary>
/// The key-rain spawn flags kept in PlayerDB.userData.settings.keyCoordinationKeys: one flag for
/// every action that belongs to an action group, saved with the other settings under
/// "keyCoordinationKeys" as action name to flag.
/// </summary>
public static class KeyCoordinationKeySpawns
{
    private const string SETTINGS_KEY = "keyCoordinationKeys";

    /// <summary>
    /// Every grouped action spawns by default; ungrouped actions have no flag.
    /// </summary>
    public static KeyCoordinationKeySpawn[] GetDefaultWu0Flags()
    {
        List<KeyCoordinationKeySpawn> flags = new List<KeyCoordinationKeySpawn>();
        foreach (KeyAction keyAction in Enum.GetValues(typeof(KeyAction)))
        {
            if (InputManager.GetKeyCodeActionGroupID(keyAction) != ActionGroupID._MAX)
            {
                flags.Add(new KeyCoordinationKeySpawn(keyAction, true));
            }
        }
        return flags.ToArray();
    }

    /// <summary>
    /// The saved flags by action, completed with the defaults for any grouped action that has no
    /// saved flag yet.
    /// </summary>
    public static Dictionary<KeyAction, bool> GetKeyCoordinationActionsListFromSavedFlags()
    {
        Dictionary<KeyAction, bool> flags = new Dictionary<KeyAction, bool>();
        KeyCoordinationKeySpawn[] saved = PlayerDB.userData.settings.keyCoordinationKeys;
        if (saved != null)
        {
            foreach (KeyCoordinationKeySpawn keySpawn in saved)
            {
                flags[keySpawn.keyAction] = keySpawn.spawn;
            }
        }

        foreach (KeyCoordinationKeySpawn keySpawn in GetDefaultWu0Flags())
        {
            if (!flags.ContainsKey(keySpawn.keyAction))
            {
                flags.Add(keySpawn.keyAction, keySpawn.spawn);
            }
        }
        return flags;
    }

    /// <summary>
    /// Replaces the flags in the settings; saving them to the database is up to the caller.
    /// </summary>
    public static void SaveKeyRainFlagsFromDictionary(Dictionary<KeyAction, bool> flags)
    {
        List<KeyCoordinationKeySpawn> keySpawns = new List<KeyCoordinationKeySpawn>();
        foreach (KeyValuePair<KeyAction, bool> pair in flags)
        {
            keySpawns.Add(new KeyCoordinationKeySpawn(pair.Key, pair.Value));
        }
        PlayerDB.userData.settings.keyCoordinationKeys = keySpawns.ToArray();
    }

    public static void Serialize(Dictionary<string, object> settingsDictionary)
    {
        Dictionary<string, object> flagsDictionary = new Dictionary<string, object>();
        KeyCoordinationKeySpawn[] keySpawns = PlayerDB.userData.settings.keyCoordinationKeys ?? GetDefaultWu0Flags();
        foreach (KeyCoordinationKeySpawn keySpawn in keySpawns)
        {
            flagsDictionary[keySpawn.keyAction.ToString()] = keySpawn.spawn;
        }
        settingsDictionary.Add(SETTINGS_KEY, flagsDictionary);
    }

    /// <summary>
    /// A missing entry gives the defaults; names of actions that no longer exist are skipped.
    /// </summary>
    public static void Deserialize(Dictionary<string, object> settingsDictionary)
    {
        if (!settingsDictionary.ContainsKey(SETTINGS_KEY))
        {
            PlayerDB.userData.settings.keyCoordinationKeys = GetDefaultWu0Flags();
            return;
        }

        Dictionary<string, object> flagsDictionary = FSConverter.ToDictionary(SETTINGS_KEY, settingsDictionary);
        List<KeyCoordinationKeySpawn> keySpawns = new List<KeyCoordinationKeySpawn>();
        foreach (string actionName in flagsDictionary.Keys)
        {
            if (Enum.TryParse(actionName, out KeyAction keyAction))
            {
                keySpawns.Add(new KeyCoordinationKeySpawn(keyAction, FSConverter.ToBool(actionName, flagsDictionary)));
            }
        }
        PlayerDB.userData.settings.keyCoordinationKeys = keySpawns.ToArray();
    }
}
