/*
 * Keeps summoner spells assigned to the D and F slots and stores each spell's preferred slot in
 * PlayerDB settings. ConfigureSpellSlots rebuilds one static list from a SpellType flag set. Each
 * spell gets its stored slot, or D when none is stored, and the icon found in the SpellIcons
 * asset; it moves to the other slot when its slot is taken. SwapSpellSlotID flips every slot,
 * stores the new preferences, raises OnSpellSlotSwaped and saves settings. Serialize and
 * Deserialize move the preferences to and from a string-keyed dictionary under "spellSlots".
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "SpellIcons", menuName = "ScriptableObjects/Sprites/SpellIcons")]
public class SpellSlotIcons : ScriptableObject {
    public SpellSlotIconInfo[] spellIconList;

    /// <summary>
    /// Scans the whole list, so when several entries share a SpellType the last one wins; returns
    /// null when none matches.
    /// </summary>
    public Sprite GetSprite(SpellType spell) {
        Sprite sprite = null;

        foreach (SpellSlotIconInfo i in spellIconList) {
            if (i.SpellType == spell) {
                sprite = i.Icon;
            }
        }

        return sprite;
    }
}

[System.Serializable]
public class SpellSlotIconInfo {
    public Sprite Icon;
    public SpellType SpellType;
}

public class SpellSlotInfo {
    public SpellType spellType;
    public SpellSlotID spellSlotID;
    public Sprite spellIcon;
}

public static class SpellSlotsHandler {
    private const int DEFAULT_PREFERRED_SLOT = 0;
    /// <summary>
    /// Loaded once, from the resource named SpellIcons, when the handler's static fields are first
    /// initialized.
    /// </summary>
    private static SpellSlotIcons _spellIcons = ResourcesFactory.Get<SpellSlotIcons>("SpellIcons");
    /// <summary>
    /// The single slot list every caller shares; GetSpellSlotInfoList hands out this same instance,
    /// so later configurations and swaps show through it.
    /// </summary>
    private static List<SpellSlotInfo> _spells = new List<SpellSlotInfo>();

    public static event Delegates.VoidVoidDelegate OnSpellSlotSwaped;

    public static void ConfigureSpellSlots(SpellType summonerSpellsFlag) {
        _spells.Clear();

        IEnumerable<SpellType> listSpells = summonerSpellsFlag.ListFlags();

        // More than two flags is only logged; every listed spell is still added.
        if (listSpells.Count() > 2) {
            Debug.LogError($">>> SpellSlotHandler: {summonerSpellsFlag} exceeds the limit of spells");
        }

        foreach (SpellType spell in listSpells) {
            SpellSlotInfo spellInfo = new SpellSlotInfo() { spellType = spell };

            spellInfo.spellSlotID = GetPreferredSpellSlotID(spellInfo.spellType);
            spellInfo.spellIcon = GetSpellIcon(spellInfo.spellType);

            SetSpell(spellInfo);
        }
    }

    public static List<SpellSlotInfo> GetSpellSlotInfoList() {
        return _spells;
    }

    private static void SetSpell(SpellSlotInfo spell) {
        // A clash moves the new spell to the slot opposite the occupying one and saves that as its
        // preference. Example: with nothing stored, both spells default to D; the first takes D,
        // and the second clashes and is stored as F.
        for (int i = 0; i < _spells.Count; i++) {
            if (spell.spellSlotID == _spells[i].spellSlotID) {
                spell.spellSlotID = GetFreeSpellSlotID(_spells[i]);
                SetPreferredSpellSlotID(spell.spellType, spell.spellSlotID);
            }
        }

        _spells.Add(spell);
    }

    public static void SetPreferredSpellSlotID(SpellType spell, SpellSlotID spellSlotID) {
        PlayerDB.userData.settings.SpellSlots[spell] = spellSlotID;
    }

    public static SpellSlotID GetPreferredSpellSlotID(SpellType spell) {
        if (!PlayerDB.userData.settings.SpellSlots.ContainsKey(spell)) {
            return SpellSlotID.SpellSlotD;
        }

        return PlayerDB.userData.settings.SpellSlots[spell];
    }

    public static SpellSlotID GetFreeSpellSlotID(SpellSlotInfo spell) {
        if (spell.spellSlotID == SpellSlotID.SpellSlotD) {
            return SpellSlotID.SpellSlotF;
        }
        else {
            return SpellSlotID.SpellSlotD;
        }
    }

    public static List<SpellSlotInfo> SwapSpellSlotID() {
        for (int i = 0; i < _spells.Count; i++) {
            SpellType spellID = _spells[i].spellType;
            SpellSlotID newSpellSlot = (_spells[i].spellSlotID == SpellSlotID.SpellSlotD) ? SpellSlotID.SpellSlotF : SpellSlotID.SpellSlotD;
            SetPreferredSpellSlotID(spellID, newSpellSlot);
            // Reads the slot back from settings, so the list matches what was just stored.
            _spells[i].spellSlotID = GetPreferredSpellSlotID(_spells[i].spellType);
        }

        OnSpellSlotSwaped?.Invoke();
        PlayerDB.SaveUserSettings();

        return _spells;
    }

    public static KeyAction GetSpellKey(SpellType spell) {
        KeyAction keyAction = KeyAction.none;

        // Stays KeyAction.none when the spell is not in the current slot list.
        for (int i = 0; i < _spells.Count; i++) {
            if (_spells[i].spellType == spell) {
                keyAction = InputManager.GetSpellSlotKeyAction(_spells[i].spellSlotID);
                break;
            }
        }

        return keyAction;
    }

    public static SpellSlotID GetSpellSlotID(SpellType spellType) {
        SpellSlotID spellSlotID = SpellSlotID.SpellSlotD;

        // Defaults to D when the spell is absent, and callers cannot tell that from a real D slot.
        foreach (SpellSlotInfo spell in _spells) {
            if (spell.spellType == spellType) {
                spellSlotID = spell.spellSlotID;
                break;
            }
        }

        return spellSlotID;
    }

    public static Sprite GetSpellIcon(SpellType spell) {
        return _spellIcons.GetSprite(spell);
    }

    public static void Serialize(Dictionary<string, object> settingsDictionary) {
        Dictionary<string, object> spellSlotsDictionary = new Dictionary<string, object>();

        foreach (KeyValuePair<SpellType, SpellSlotID> pair in PlayerDB.userData.settings.SpellSlots) {
            spellSlotsDictionary.Add(pair.Key.ToString(), pair.Value);
        }

        settingsDictionary.Add("spellSlots", spellSlotsDictionary);
    }

    public static void Deserialize(Dictionary<string, object> settingsDictionary) {
        // Existing preferences are dropped first; without a spellSlots entry they stay empty, so
        // every spell falls back to slot D.
        PlayerDB.userData.settings.SpellSlots = new Dictionary<SpellType, SpellSlotID>();

        if (!settingsDictionary.ContainsKey("spellSlots")) {
            return;
        }

        Dictionary<string, object> spellSlotsDictionary = (Dictionary<string, object>)settingsDictionary["spellSlots"];

        List<string> keys = new List<string>();

        foreach (string key in spellSlotsDictionary.Keys) {
            keys.Add(key);
        }

        foreach (string key in keys) {
            // Enum.Parse throws on a key that is not a SpellType name; the stored value is passed
            // through FSConverter.ToInt and cast to SpellSlotID.
            PlayerDB.userData.settings.SpellSlots.Add(System.Enum.Parse<SpellType>(key), (SpellSlotID)FSConverter.ToInt(key, spellSlotsDictionary, 0, true));
        }
    }
}
