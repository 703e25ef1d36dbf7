using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Reading one binding of the imported input file, written as bracketed keys such as "[q]",
/// "[Shift][q]", "[Button 2]" or "[&lt;Unbound&gt;]": the last key is the main key and the keys
/// before it are its modifiers.
/// </summary>
public partial class LoLInputImporter
{
    private const string UNBOUND = "<Unbound>";

    private static readonly Regex BracketedKey = new Regex(@"\[([^\]]+)\]");

    private static readonly Dictionary<string, KeyCode> NamedKeys = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase)
    {
        { "Space", KeyCode.Space },
        { "Tab", KeyCode.Tab },
        { "Capslock", KeyCode.CapsLock },
        { "Shift", KeyCode.LeftShift },
        { "Ctrl", KeyCode.LeftControl },
        { "Alt", KeyCode.LeftAlt },
        { "Button 1", KeyCode.Mouse0 },
        { "Button 2", KeyCode.Mouse1 },
        { "Button 3", KeyCode.Mouse2 },
        { "Button 4", KeyCode.Mouse3 },
        { "Button 5", KeyCode.Mouse4 },
        { "`", KeyCode.Backquote },
        { ",", KeyCode.Comma },
        { "=", KeyCode.Equals },
        { "'", KeyCode.Quote },
        { ";", KeyCode.Semicolon },
        { "\\", KeyCode.Backslash },
        { "<", KeyCode.Less },
        { ">", KeyCode.Greater },
    };

    private static readonly Dictionary<string, AdditionalModifier> Modifiers = new Dictionary<string, AdditionalModifier>(StringComparer.OrdinalIgnoreCase)
    {
        { "Alt", AdditionalModifier.ALT },
        { "Ctrl", AdditionalModifier.CTRL },
        { "Shift", AdditionalModifier.SHIFT },
    };

    /// <summary>
    /// Writes the binding into slot bindingIndex (KeyBindIndex) of the action's KeyCast in
    /// targetMap. False, leaving the map as it was, when the text holds no key, names a key the
    /// game cannot bind, or the map has no such action or slot.
    /// </summary>
    private bool SetInputKey(KeyAction keyAction, string inputCombination, int bindingIndex, KeyCast[] targetMap)
    {
        int castIndex = Array.FindIndex(targetMap, keyCast => keyCast.keyAction == keyAction);
        if (castIndex < 0 || (bindingIndex != (int)KeyBindIndex.First && bindingIndex != (int)KeyBindIndex.Second))
        {
            Debug.LogWarning($">>> No binding slot {bindingIndex} for {keyAction}. Skipping.");
            return false;
        }

        MatchCollection keys = BracketedKey.Matches(inputCombination.Trim());
        if (keys.Count == 0)
        {
            Debug.LogWarning($">>> No key found in '{inputCombination}' for {keyAction}. Skipping.");
            return false;
        }

        KeyBind keyBind;
        string mainKeyName = keys[keys.Count - 1].Groups[1].Value.Trim();
        if (mainKeyName == UNBOUND)
        {
            keyBind = KeyBind.UnboundKey;
        }
        else
        {
            if (!TryGetKeyCode(mainKeyName, out KeyCode mainKey))
            {
                Debug.LogWarning($">>> Key '{mainKeyName}' of {keyAction} can't be bound. Skipping.");
                return false;
            }

            keyBind = new KeyBind(mainKey);
            for (int i = 0; i < keys.Count - 1; i++)
            {
                string modifierName = keys[i].Groups[1].Value.Trim();
                if (!Modifiers.TryGetValue(modifierName, out AdditionalModifier modifier))
                {
                    Debug.LogWarning($">>> '{modifierName}' of {keyAction} is not a modifier. Skipping.");
                    return false;
                }
                keyBind.additionalKeys[(int)modifier] = true;
            }
        }

        if (bindingIndex == (int)KeyBindIndex.First)
        {
            targetMap[castIndex].firstKeyBind = keyBind;
        }
        else
        {
            targetMap[castIndex].secondKeyBind = keyBind;
        }

        return true;
    }

    /// <summary>
    /// Letters, digits, function keys and the named keys, limited to those in KeyCodesAllowed.
    /// </summary>
    private static bool TryGetKeyCode(string keyName, out KeyCode keyCode)
    {
        if (!NamedKeys.TryGetValue(keyName, out keyCode))
        {
            if (keyName.Length == 1 && char.IsDigit(keyName[0]))
            {
                keyName = "Alpha" + keyName;
            }
            else if (keyName.Length == 1 && char.IsLetter(keyName[0]))
            {
                keyName = keyName.ToUpperInvariant();
            }

            if (!Enum.TryParse(keyName, true, out keyCode))
            {
                return false;
            }
        }

        return Enum.IsDefined(typeof(KeyCodesAllowed), (int)keyCode);
    }
}
